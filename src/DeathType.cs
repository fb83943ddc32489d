public enum DeathType
{
    Spikes,
    Stalagmite
}
