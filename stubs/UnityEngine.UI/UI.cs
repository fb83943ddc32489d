// Stand-in for the Unity engine's UI components. Not the engine: nothing is drawn; the components
// keep the state that scripts give them.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Graphic()
        {
            color = new Color(1f, 1f, 1f, 1f);
        }

        public Color color { get; set; }
    }

    public class Image : Graphic
    {
    }

    public class Text : Graphic
    {
    }

    public class Toggle : Behaviour
    {
        ToggleGroup toggleGroup;

        public bool isOn { get; set; }

        public ToggleGroup group
        {
            get { return toggleGroup; }
            set
            {
                if (toggleGroup != null)
                    toggleGroup.toggles.Remove(this);
                toggleGroup = value;
                if (value != null)
                    value.toggles.Add(this);
            }
        }
    }

    public class ToggleGroup : Behaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles()
        {
            return toggles.Where(t => t.isOn);
        }
    }
}
