/*
 * Formats a millisecond count as a minutes:seconds:hundredths stopwatch string.
 */
namespace Assets.Scripts
{
    static class TimeConverter
    {
        public static string ConvertMillisecondsToStopwatchString(int ms)
        {
            // For 125340 ms this gives 2 minutes, 5 seconds and 34 hundredths, printed as
            // 02:05:34.
            int minutes = (int)(ms / 1000f / 60f);
            int seconds = (int)(ms / 1000f) % 60;
            int milliseconds = (ms % 1000) / 10;

            return string.Format("{0:00}:{1:00}:{2:00}", minutes, seconds, milliseconds);
        }
    }
}
