/*
 * Each test feeds a script of commands to Program.Main through a redirected stdin and checks the
 * captured stdout, so every run starts again from MainMenu. Run returns the output as lines, Shown
 * picks the nth "show" line for an object, and Value reads the number after "value=". Wav writes
 * the tone file that Main takes as its microphone, and the timings rest on the engine's
 * 0.02-second frames.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

// Drives the example program with typed lines, as a user does. The engine stand-in keeps static
// state, so the tests stay in this one class, which xunit runs one test after another.
public class GameTests
{
    /// <summary>
    /// Clicks through the menu, then waits 305 frames, longer than the picture test needs to reach
    /// the level.
    /// </summary>
    const string ToLevel = "click Play\nclick PlayGame\nwait 6.1\n";

    static string[] Run(string lines, string microphoneWav = null)
    {
        var output = new StringWriter();
        Console.SetIn(new StringReader(lines));
        Console.SetOut(output);
        Program.Main(microphoneWav == null ? new string[0] : new[] { microphoneWav });
        // Split leaves an empty last element after the final newline, which the exit test counts
        // on.
        return output.ToString().Split(Environment.NewLine);
    }

    /// <summary>
    /// Matching "name active=" skips other lines that merely mention the name; ElementAt throws
    /// when fewer show lines were printed.
    /// </summary>
    static string Shown(string[] output, string name, int nth = 0) => output.Where(l => l.StartsWith(name + " active=")).ElementAt(nth);

    static float Value(string shown) => float.Parse(shown.Substring(shown.IndexOf("value=") + 6));

    // Eight seconds of a tone at 8000 Hz whose samples are +amplitude and -amplitude in turn.
    static string Wav(short amplitude)
    {
        string path = Path.Combine(AppContext.BaseDirectory, $"mic{amplitude}.wav");
        using var writer = new BinaryWriter(File.Create(path));
        int bytes = 8 * 8000 * 2;
        writer.Write("RIFF"u8);
        writer.Write(36 + bytes);
        writer.Write("WAVEfmt "u8);
        // 0x10001 packs format 1 and one channel as two little-endian shorts, 16000 is the byte
        // rate, and 0x100002 packs a 2-byte block with 16 bits per sample.
        foreach (int field in new[] { 16, 0x10001, 8000, 16000, 0x100002 }) // PCM, mono, 16-bit
        {
            writer.Write(field);
        }
        writer.Write("data"u8);
        writer.Write(bytes);
        for (int i = 0; i < bytes / 2; i++)
        {
            writer.Write((short)(i % 2 == 0 ? amplitude : -amplitude));
        }
        return path;
    }

    [Fact]
    public void PlayOpensTheMicSetup()
    {
        var output = Run("click Play\nwait 0.1\nshow MicSetup\nshow MainMenu\n");
        Assert.Contains("no microphone", output);
        Assert.DoesNotContain(output, l => l.Contains("Exception"));
        Assert.StartsWith("MicSetup active=True", Shown(output, "MicSetup"));
        Assert.StartsWith("MainMenu active=False", Shown(output, "MainMenu"));
    }

    [Theory]
    [InlineData(8192, 12.5f)]
    [InlineData(16, 0f)]
    public void TheMicMeterShowsLoudnessTimesSensitivityAndZeroBelowTheThreshold(short amplitude, float level)
    {
        // 8192 / 32768 is a loudness of 0.25, times sensitivity 50 gives 12.5; 16 gives about
        // 0.0005, below the 0.1 threshold, so the meter reads 0.
        var output = Run("click Play\nset Sensitivity 50\nwait 0.1\nshow MicLevel\n", Wav(amplitude));
        Assert.Equal(level, Value(Shown(output, "MicLevel")));
    }

    [Fact]
    public void PlayGameCarriesTheSetupIntoTheSettingsAndLoadsTheAnimatic()
    {
        var output = Run("click Play\nset Sensitivity 150\nset UsingMic true\nclick PlayGame\n");
        Assert.Contains("scene IntroAnimatic", output);
        Assert.Equal(150, Program.settings.loudnessSens);
        Assert.True(Program.settings.usingMic);
    }

    [Fact]
    public void ThePicturesComeOnTwoSecondsApartThenTheLevelLoads()
    {
        var output = Run("click Play\nclick PlayGame\nwait 0.02\nshow Picture1\nwait 1.98\nshow Picture2\nwait 0.02\nshow Picture2\nwait 4\n");
        Assert.StartsWith("Picture1 active=True", Shown(output, "Picture1"));
        Assert.StartsWith("Picture2 active=False", Shown(output, "Picture2"));
        Assert.StartsWith("Picture2 active=True", Shown(output, "Picture2", 1));
        Assert.Contains("scene Level_1_Weldenix", output);
    }

    [Fact]
    public void TheVerticalAxisPitchesThePlayer()
    {
        // Vertical held at 1 for 25 frames tips forward 50 degrees down: sin 50° ≈ 0.77, cos 50° ≈
        // 0.64.
        var output = Run(ToLevel + "axis Vertical 1 0.5\nshow Player\n");
        Assert.Contains("forward=(0.00, -0.77, 0.64)", Shown(output, "Player"));
    }

    [Fact]
    public void SpaceChargesBoostUpTo2000AndLaunchesAlongTheTurnedForward()
    {
        // The launch follows the turned forward: 40 × sin 50° = 30.64 across and 40 × cos 50° =
        // 25.71 ahead.
        var output = Run(ToLevel + "axis Horizontal 1 0.5\nkey Space 1\nshow Player\nshow Boost\n");
        Assert.Contains("1001", output);
        Assert.Contains("launched via space", output);
        // Turned 50 degrees by Horizontal; the launch force is the charge, 2000 giving 40 units a second.
        Assert.EndsWith("velocity=(30.64, 0.00, 25.71)", Shown(output, "Player"));
        Assert.Equal(0, Value(Shown(output, "Boost")));
    }

    [Fact]
    public void ThePauseMenuSavesResumesGoesBackToTheMenuAndExits()
    {
        var output = Run(ToLevel + "key Escape\nshow PauseMenu\nset PauseSensitivity 40\nclick SavePreferences\nwait 1.98\nshow Saved\nwait 0.02\nshow Saved\n"
            + "click Resume\nshow PauseMenu\nkey Escape\nclick BackToMenu\n");
        Assert.StartsWith("PauseMenu active=True", Shown(output, "PauseMenu"));
        Assert.Contains("settings adjusted in pause menu", output);
        Assert.Equal(40, Program.settings.loudnessSens);
        Assert.StartsWith("Saved active=True", Shown(output, "Saved"));
        Assert.StartsWith("Saved active=False", Shown(output, "Saved", 1));
        Assert.StartsWith("PauseMenu active=False", Shown(output, "PauseMenu", 1));
        Assert.Equal("scene MainMenu", output.Last(l => l.StartsWith("scene")));

        // Once ExitGame sets quit, Main stops reading, so "show Player" never runs and the output
        // ends with the game's line, Main's "quit" and the empty tail.
        output = Run(ToLevel + "key Escape\nclick ExitGame\nshow Player\n");
        Assert.Equal(new[] { "quit game", "quit", "" }, output.TakeLast(3));
    }

    [Fact]
    public void OneLaunchRunsTheCourseToTheNest()
    {
        // 0.8 seconds of Space already gives the full 40 units a second; upward speed then grows
        // by 2.4 in 0.3 seconds and by 2.4 again in the next 0.25.
        var output = Run(ToLevel + "key Space 0.8\nshow Player\nwait 0.3\nshow Player\nwait 0.25\nshow Player\nwait 1\n"
            + "show PlayerSpawn\nshow Feather\nshow EndScreen\nclick Quit\nshow Player\n");
        Assert.EndsWith("velocity=(0.00, 0.00, 40.00)", Shown(output, "Player"));
        Assert.EndsWith("velocity=(0.00, 2.40, 40.00)", Shown(output, "Player", 1));
        Assert.EndsWith("velocity=(0.00, 4.80, 40.00)", Shown(output, "Player", 2));
        Assert.Contains("position=(0.00, 2.00, 30.00)", Shown(output, "PlayerSpawn"));
        Assert.StartsWith("Feather active=False", Shown(output, "Feather"));
        Assert.StartsWith("EndScreen active=True", Shown(output, "EndScreen"));
        Assert.Equal("quit", output[^2]);
    }

    [Theory]
    [InlineData(8192)]
    [InlineData(16)]
    public void WithUsingMicTheSoundFillsBoostAndAClickLaunches(short amplitude)
    {
        // Boost is read 0.2 seconds apart to see it rise; one physics step adds force × 0.02, so a
        // launch with the boost as force gives z speed boost × 0.02.
        var output = Run("click Play\nset UsingMic true\nclick PlayGame\nwait 6.1\nshow Boost\nwait 0.2\nshow Boost\nkey Mouse0\nshow Player\n", Wav(amplitude));
        float before = Value(Shown(output, "Boost")), after = Value(Shown(output, "Boost", 1));
        if (amplitude > 16)
        {
            Assert.True(0 < before && before < after);
            Assert.EndsWith($"velocity=(0.00, 0.00, {after * 0.02:F2})", Shown(output, "Player"));
        }
        else
        {
            Assert.Equal(0, after);
        }
    }
}
