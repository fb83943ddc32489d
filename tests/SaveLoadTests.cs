/*
 * Checks the save file kept by SaveLoad: level time records, badges, level locking, resets and
 * stopwatch formatting. Each test points Application.persistentDataPath at a fresh temporary
 * folder and restores it afterwards. The file holds a header and one "time,flag,flag" line per
 * level, 500 lines in all.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using UnityEngine;
using Xunit;

public class SaveLoadTests : SceneTest, IDisposable
{
    readonly string oldPath = Application.persistentDataPath;
    readonly string dir = Path.Combine(Path.GetTempPath(), "saveload-" + Guid.NewGuid());

    public SaveLoadTests()
    {
        Directory.CreateDirectory(dir);
        Application.persistentDataPath = dir;
    }

    /// <summary>
    /// Restores the data path and removes the folder before the base Dispose puts the console back.
    /// </summary>
    void IDisposable.Dispose()
    {
        Application.persistentDataPath = oldPath;
        Directory.Delete(dir, true);
        Dispose();
    }

    string SaveFile()
    {
        // Single throws unless the folder holds exactly one file.
        return Directory.GetFiles(dir).Single();
    }

    void WriteFile(params string[] lines)
    {
        // Load runs first so that the file exists before its lines are overwritten.
        SaveLoad.Load();
        File.WriteAllLines(SaveFile(), lines);
    }

    [Fact]
    public void SavedTimeLoadsBackReplacingTheOldOne()
    {
        SaveLoad.SaveLevelTimeRecord_ms(3, 4200);
        Assert.Equal(4200, SaveLoad.LoadLevelTimeRecord_ms(3));

        SaveLoad.SaveLevelTimeRecord_ms(3, 9100);
        Assert.Equal(9100, SaveLoad.LoadLevelTimeRecord_ms(3));
        // A level never saved reads back as -1.
        Assert.Equal(-1, SaveLoad.LoadLevelTimeRecord_ms(2));
    }

    [Fact]
    public void FirstCallMakesFileOfHeaderAndEmptyLevels()
    {
        Assert.Equal(-1, SaveLoad.LoadLevelTimeRecord_ms(2));

        var lines = File.ReadAllLines(SaveFile());
        Assert.Equal(500, lines.Length);
        Assert.NotEmpty(lines[0]);
        Assert.All(lines.Skip(1), l => Assert.Equal("-1,0,0", l));
    }

    [Fact]
    public void BadgesAreSetAndReadPerLevel()
    {
        SaveLoad.SaveLevelTimeAttackBadge(2);
        SaveLoad.SaveLevelHiddenTokenBadge(4);

        Assert.True(SaveLoad.PlayerHasTimeAttackBadgeOnLevel(2));
        Assert.False(SaveLoad.PlayerHasHiddenTokenBadgeOnLevel(2));
        Assert.True(SaveLoad.PlayerHasHiddenTokenBadgeOnLevel(4));
        Assert.False(SaveLoad.PlayerHasTimeAttackBadgeOnLevel(4));
        Assert.Equal(-1, SaveLoad.LoadLevelTimeRecord_ms(2));
    }

    [Fact]
    public void CompletionBadgeOnlyForPositiveTime()
    {
        Assert.False(SaveLoad.PlayerHasCompletionBadgeOnLevel(1));
        // A time of 0 neither earns the completion badge nor opens the next level. Any positive
        // time does both.
        SaveLoad.SaveLevelTimeRecord_ms(1, 0);
        Assert.False(SaveLoad.PlayerHasCompletionBadgeOnLevel(1));
        SaveLoad.SaveLevelTimeRecord_ms(1, 1);
        Assert.True(SaveLoad.PlayerHasCompletionBadgeOnLevel(1));
    }

    [Fact]
    public void LevelOpensOncePreviousHasPositiveTime()
    {
        Assert.False(SaveLoad.LevelIsLocked(1));
        Assert.True(SaveLoad.LevelIsLocked(2));

        SaveLoad.SaveLevelTimeRecord_ms(1, 0);
        Assert.True(SaveLoad.LevelIsLocked(2));

        SaveLoad.SaveLevelTimeRecord_ms(1, 3000);
        Assert.False(SaveLoad.LevelIsLocked(2));
        Assert.True(SaveLoad.LevelIsLocked(3));
    }

    [Fact]
    public void IndexZeroAndBelowGiveFalseWithoutReadingFile()
    {
        WriteFile(Enumerable.Repeat("x,y,z", 500).ToArray());

        Assert.False(SaveLoad.PlayerHasCompletionBadgeOnLevel(0));
        Assert.False(SaveLoad.PlayerHasTimeAttackBadgeOnLevel(-1));
        Assert.False(SaveLoad.PlayerHasHiddenTokenBadgeOnLevel(0));
        // Index 0 and below return false without parsing, while level 1 parses "x,y,z" and fails.
        Assert.Throws<FormatException>(() => SaveLoad.PlayerHasCompletionBadgeOnLevel(1));
    }

    [Fact]
    public void DeleteSaveDataResetsLevelsAndLaterCallsWork()
    {
        SaveLoad.SaveLevelTimeRecord_ms(1, 500);
        SaveLoad.SaveLevelTimeAttackBadge(499);

        SaveLoad.DeleteSaveData();

        var lines = File.ReadAllLines(SaveFile());
        Assert.Equal(500, lines.Length);
        Assert.All(lines.Skip(1), l => Assert.Equal("-1,0,0", l));
        SaveLoad.SaveLevelTimeRecord_ms(499, 700);
        Assert.Equal(700, SaveLoad.LoadLevelTimeRecord_ms(499));
    }

    [Fact]
    public void ShortFileThrowsAfterWriting()
    {
        WriteFile("header", "-1,0,0", "-1,0,0");

        Assert.Throws<Exception>(() => SaveLoad.SaveLevelTimeRecord_ms(2, 800));
        Assert.Equal("800,0,0", File.ReadAllLines(SaveFile())[2]);
    }

    [Theory]
    [InlineData(125430, "02:05:43")]
    [InlineData(1020, "00:01:02")]
    [InlineData(61230, "01:01:23")]
    [InlineData(3330, "00:03:33")]
    public void StopwatchStringTruncatesHundredths(int ms, string expected)
    {
        // 125430 ms is 2 min, 5 s and 430 ms. The 430 ms shows as 43 hundredths, and any remaining
        // milliseconds are dropped.
        Assert.Equal(expected, TimeConverter.ConvertMillisecondsToStopwatchString(ms));
    }
}
