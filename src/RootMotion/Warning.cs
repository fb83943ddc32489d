/*
 * Logs at most one warning per run through a shared static flag; either overload sets it, after
 * which every later call returns without logging.
 */
using UnityEngine;

namespace RootMotion {
    public static class Warning {

        public delegate void Logger(string message);

        public static bool logged = false;

        // Log a warning
        public static void Log(string message, Logger logger, bool logInEditMode) {
            if (!logInEditMode && !Application.isPlaying) return;
            if (logged) return;

            // A null logger still sets the flag, so the warning is used up with no output.
            if (logger != null) logger(message);

            logged = true;
        }

        // Log a warning
        public static void Log(string message, Transform context, bool logInEditMode) {
            if (!logInEditMode && !Application.isPlaying) return;
            if (logged) return;

            Debug.LogWarning(message, context);

            logged = true;
        }
    }

}
