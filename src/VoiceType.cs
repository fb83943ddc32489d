public enum VoiceType
{
    Silence,
    ImpaleNonLethal,
    ImpaleLethal
}
