/*
 * Integration tests that start the built host as its own process, feed it a whole command script
 * on standard input, and check its standard output and the PlayerPrefs.txt left in its working
 * folder. Play gives each run a fresh temporary folder unless one is passed, which lets a second
 * launch see the first one's stored options. Read pulls numbers out of inspect lines. The last
 * theory instead drives NewMouseLook inside this process against the stubs, calling Start and
 * Update by hand.
 */
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through its start (host/), in a folder of its own so that it begins with
// empty PlayerPrefs, and reads what the host printed.
public class HostTests
{
    /// <summary>
    /// Four landings, one per physics object; in Time Attack they give the winning score of
    /// 156,200.
    /// </summary>
    const string KnockAll = "collide Mug Floor\ncollide Vase Floor\ncollide Television Floor\ncollide Lamp Floor\n";

    static string Play(string script, string folder = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            WorkingDirectory = folder ?? Directory.CreateTempSubdirectory().FullName,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var host = Process.Start(start);
        // The whole script is written, then standard input is closed so the host's ReadLine
        // returns null after the last line and Main ends; otherwise the host would wait for more.
        host.StandardInput.Write(script);
        host.StandardInput.Close();
        string output = host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        // A tiny negative value prints as -0.00; folding it into 0.00 lets the expected strings
        // use plain zeros.
        return output.Replace("-0.00", "0.00");
    }

    // The numbers printed after WHAT in the last line that starts with LINE.
    static float[] Read(string output, string line, string what)
    {
        var found = output.Split('\n').Last(l => l.TrimStart().StartsWith(line));
        // WHAT, an optional =, spaces and an optional (, then one number or three joined by ", ".
        // With rotation, "Player position (0.00, 0.00, 14.12) rotation (300.00, 0.00, 0.00)" gives
        // 300, 0, 0; with fieldOfView, "Camera: fieldOfView=60" gives 60.
        var numbers = Regex.Match(found, what + @"=?\s*\(?([-\d.]+)(?:, ([-\d.]+), ([-\d.]+))?").Groups;
        // Skip(1) drops the whole match and unmatched optional groups are left out, so the array
        // holds one or three numbers.
        return numbers.Values.Skip(1).Where(g => g.Success).Select(g => float.Parse(g.Value, CultureInfo.InvariantCulture)).ToArray();
    }

    [Theory]
    [InlineData("Time Attack", 0, "label Time: 01:59.")]
    [InlineData("Time Trial", 3, "label Time: 00:00.")]
    [InlineData("Free Mode", 1, null)]
    public void PickingAModeLocksTheCursorStoresItAndPlaysIt(string mode, int lastGameType, string timer)
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The click loads the room at the end of its frame, and wait 0.5 then runs 25 room frames
        // before show. The stored numbers 0, 3 and 1 are these modes' places in gameTypeNames.
        string output = Play("click " + mode + "\nwait 0.5\nshow\n", folder);
        string room = output.Substring(output.IndexOf("loaded level 1"));
        Assert.StartsWith("loaded level 1\nlabel Version: 4.1a\n" + (timer ?? "cursor locked"), room);
        Assert.EndsWith("cursor locked\n", room);
        Assert.Contains("LastGameType=" + lastGameType, File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));
    }

    [Fact]
    public void PointingAtAModeShowsItsTooltip()
    {
        // point runs one frame with the pointer on Free Mode, so its tooltip is drawn after the
        // buttons without a click.
        Assert.Contains("button Free Mode\nbutton Options\nbutton Quit\nlabel No time limit. Be a cat forever.\n", Play("point Free Mode\nshow\n"));
    }

    [Fact]
    public void OptionsAreStoredBySaveOnlyAndLastToTheNextLaunch()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        // First launch: the options are changed and saved, then the sensitivity is dragged to 9
        // and left with Back, which must not store it.
        Play("click Options\nclick Invert Y-Axis\nslide 1 5\nslide 2 90\nclick Save\nclick Options\nslide 1 9\nclick Back\n", folder);
        // Second launch in the same folder. Each wait 0.02 gives the screen a click opened one
        // frame before show, and each show ends in "cursor free", which separates the two screens.
        var screens = Play("click Options\nwait 0.02\nshow\nclick Reset\nwait 0.02\nshow\nclick Back\n", folder).Split("cursor free");
        Assert.Contains("toggle Invert Y-Axis: True\nlabel Mouse Sensitivity: 5\nslider 1: 5\nlabel Field of View: 90\nslider 2: 90", screens[0]);
        Assert.Contains("toggle Invert Y-Axis: False\nlabel Mouse Sensitivity: 1\nslider 1: 1\nlabel Field of View: 60\nslider 2: 60", screens[1]);
        Assert.Equal("InvertY=1\nSensitivity=5\nFOV=90\n", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));
    }

    [Fact]
    public void StoredOptionsTurnTheRoomViewAndSetTheFieldOfView()
    {
        const string look = "click Free Mode\naxis Mouse Y 1\nwait 0.2\ninspect Player\ninspect Camera\n";
        string plain = Play(look);
        string stored = Play("click Options\nclick Invert Y-Axis\nslide 1 3\nslide 2 100\nclick Save\n" + look);
        // Mouse Y up turns the plain view to angles just under 360, so up is its distance from
        // 360; the inverted view at sensitivity 3 turns the other way, at least 2.5 times as far.
        float up = 360 - Read(plain, "Player", "rotation")[0], down = Read(stored, "Player", "rotation")[0];
        Assert.InRange(up, 1, 60);
        Assert.InRange(down, 2.5f * up, 60);
        Assert.Equal(60, Read(plain, "Camera:", "fieldOfView")[0]);
        Assert.Equal(100, Read(stored, "Camera:", "fieldOfView")[0]);
    }

    [Theory]
    [InlineData("click Quit")]
    [InlineData("press escape")]
    public void QuitEndsTheProgram(string command)
    {
        // Either way the program stops at the Quit frame, so the show and click after it are never
        // read.
        Assert.EndsWith("Application.Quit\n", Play(command + "\nshow\nclick Time Attack\n"));
    }

    [Fact]
    public void LandingsInOneComboBankTheirPointsTimesTheirCount()
    {
        string output = Play("click Time Attack\n" + "collide Mug Floor\ncollide Vase Floor\nshow\nwait 0.6\nshow\n");
        // Two landings in one combo show as 50 x 2 with their names; 0.6 s later the combo banks
        // 100, that is 50 times 2.
        Assert.Contains("label 0\nlabel 50 x 2\nMug + Vase\n", output);
        Assert.Contains("label 100\nlabel \n", output);
    }

    [Fact]
    public void ALandingAfterTheComboEndsStartsAnother()
    {
        Assert.Contains("label 50\n", Play("click Time Attack\ncollide Mug Floor\nwait 0.6\ncollide Vase Floor\nwait 0.6\nshow\n"));
    }

    [Theory]
    [InlineData(KnockAll, "", "label You Win!\nlabel Score: 156,200", "Title Screen", 0)]
    [InlineData("collide Television Floor\ncollide Lamp Floor\n", "", "label You Lose...\nlabel Score: 78,000", "Play Again?", 1)]
    [InlineData("", KnockAll, "label You Win!\nlabel Score: 156,200", "Title Screen", 0)]
    public void TimeAttackEndsAtTwoMinutesAgainstTheTarget(string early, string late, string result, string button, int level)
    {
        // wait 119.8 ends just short of two minutes and wait 0.3 passes it; as the third case
        // shows, landings made in that last moment still count. Television and Lamp alone fall
        // short of the target.
        string output = Play("click Time Attack\n" + early + "wait 119.8\nshow\n" + late + "wait 0.3\nshow\nclick " + button + "\n");
        Assert.Contains("label Time: 00:00.", output);
        Assert.Contains(result + "\nbutton Play Again?\nbutton Title Screen\ncursor free", output);
        Assert.EndsWith("cursor free\nloaded level " + level + "\n", output);
    }

    [Fact]
    public void TimeTrialStoresTheBestTimeOnlyWhenItIsBeaten()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        string output = Play("click Time Trial\ncollide Television Floor\nwait 1\nshow\npress Start\nrelease Start\nclick Restart\nwait 1\n" + KnockAll + "show\nwait 1\nshow\nclick Play Again?\nwait 3\n" + KnockAll + "wait 1\nshow\n", folder);
        Assert.Contains("label Time: 00:01.02\nlabel 12,000\n", output);
        Assert.Contains("label 39,050 x 4", output);
        Assert.Contains("label New Record!\nlabel Time: 00:01.56\nlabel Best: 00:01.56\nbutton Play Again?", output);
        Assert.Contains("label Game Over\nlabel Time: 00:03.56\nlabel Best: 00:01.56\nbutton Play Again?", output);
        // SetFloat writes round-trip digits, so only the start of the stored value is checked.
        Assert.Contains("BestTimeTrial=1.55", File.ReadAllText(Path.Combine(folder, "PlayerPrefs.txt")));
    }

    [Fact]
    public void PauseStopsTimeAndSwatsAndOffersResumeRestartAndExit()
    {
        string output = Play("click Time Attack\npress Start\nrelease Start\npress Swat2\nwait 1\nshow\nrelease Swat2\nclick Resume\nwait 0.02\nshow\n" +
            "press Start\nrelease Start\npress Start\nwait 0.02\nshow\nrelease Start\npress Start\nclick Restart\nrelease Start\npress Start\nclick Exit\n");
        Assert.DoesNotContain("Paw plays", output);
        Assert.Contains("label Version: 4.1a\nlabel Pawse Menu\nbutton Resume\nbutton Restart\nbutton Exit\ncursor free", output);
        // 01:59.98 after a paused second shows that the clock stood still during the pause.
        Assert.Contains("label Time: 01:59.98\n", output);
        Assert.Contains("label Time: 01:59.94\n", output);
        Assert.EndsWith("cursor locked\nloaded level 1\nloaded level 0\n", output);
    }

    [Fact]
    public void ASwattedThingScoresByHeightOnItsFirstLandingWithSoundAndParticlesThatRemoveThemselves()
    {
        string output = Play("click Time Attack\npress Swat2\ncollide Paw Vase\nwait 2.5\ncollide Vase Floor\nwait 0.6\nshow\n");
        // The swatted vase lands through the physics step during wait 2.5, so its sounds,
        // particles and their removal all come before the later collide, which adds nothing; the
        // show then has the 30 points.
        Assert.Matches("Paw plays swat[123]\nVase plays hit\nVase plays crash[123]\ninstantiated CrashParticles\\(Clone\\)\ninstantiated DustParticles\\(Clone\\)\n" +
            "destroyed CrashParticles\\(Clone\\)\ndestroyed DustParticles\\(Clone\\)\nlabel Version: 4.1a\nlabel Time: [\\d:.]+\nlabel 30\n", output);
    }

    [Fact]
    public void LandingsPlayEachOfTheThreeLandingSounds()
    {
        string output = Play("click Free Mode\n" + string.Concat(Enumerable.Repeat(KnockAll + "press Start\nrelease Start\nclick Restart\n", 12)));
        Assert.Equal(3, Regex.Matches(output, "plays (crash\\d)").Select(m => m.Groups[1].Value).Distinct().Count());
    }

    [Fact]
    public void SwatsPushWhatThePawTouchesAlongTheSweepAndRestingPawsTouchNothing()
    {
        string output = Play("click Free Mode\ncollide Paw Television\ninspect Television\npress Swat2\ncollide Paw Television\ninspect Television\ninspect Paw\n" +
            "release Swat2\nwait 0.5\ninspect Paw\npress Swat1\ncollide Paw Lamp\ninspect Lamp\n");
        Assert.StartsWith("loaded level 0\nloaded level 1\nTelevision position (-0.50, 0.80, 1.50) rotation (0.00, 0.00, 0.00) velocity (0.00, 0.00, 0.00)", output);
        Assert.Matches("Paw plays swat\\d\nTelevision plays hit\nTelevision position .* velocity \\(-6.84, -0.20, 0.00\\)", output);
        // The third line after the paw's header is its MeshRenderer, after Rigidbody and
        // MeshFilter: the paw is shown and turned during the swat, then hidden and back at 90
        // degrees once released.
        Assert.Matches("Paw position .* rotation \\(0.00, 1[0-7]\\d.\\d\\d, 0.00\\).*\\n.*\\n.*\\n  MeshRenderer: enabled=True", output);
        Assert.Matches("Paw position .* rotation \\(0.00, 90.00, 0.00\\).*\\n.*\\n.*\\n  MeshRenderer: enabled=False", output);
        // One step at speed 10 moves the lamp from x -0.50 to -0.50 + 10 × 0.02 = -0.30.
        Assert.Contains("Lamp plays hit\nLamp position (-0.30, 1.60, 2.00) rotation (0.00, 0.00, 0.00) velocity (10.00, -0.20, 0.00)", output);
    }

    [Fact]
    public void APokePushesForwardAndHoldsWhileHeld()
    {
        string output = Play("click Free Mode\npress Swat3\ncollide Paw Mug\ninspect Mug\nwait 1\ninspect Paw\nrelease Swat3\ninspect Paw\n");
        Assert.Contains("velocity (0.00, -0.20, 10.00)", output);
        // Held, the poke puts the paw 0.25 further forward than its resting (0.30, 0.40, 0.50).
        Assert.Matches("Paw position \\(0.30, 0.40, 0.75\\).*\\n.*\\n.*\\n  MeshRenderer: enabled=True", output);
        Assert.Matches("Paw position \\(0.30, 0.40, 0.50\\).*\\n.*\\n.*\\n  MeshRenderer: enabled=False", output);
    }

    [Fact]
    public void TheCatWalksSprintsCrouchesAndCrouchWalks()
    {
        string output = Play("click Free Mode\naxis Vertical 1\nwait 0.5\ninspect Player\npress Sprint\nwait 0.5\ninspect Player\nrelease Sprint\n" +
            "axis Vertical 0\nwait 0.1\npress Crouch\nwait 0.1\ninspect Camera\naxis Vertical 1\nwait 0.5\ninspect Player\n");
        // The velocity line is followed by the Rigidbody, CapsuleCollider and AudioSource lines,
        // then by RigidbodyFPS with its state: speed 4 walking, 8 sprinting and 2 crouch-walking.
        Assert.Matches("velocity \\(0.00, 0.00, 4.00\\)\n.*\n.*\n.*\n.*currState=WALKING", output);
        Assert.Matches("velocity \\(0.00, 0.00, 8.00\\)\n.*\n.*\n.*\n.*currState=SPRINTING", output);
        Assert.Matches("Camera position \\(0.00, 0.10, ", output);
        Assert.Matches("velocity \\(0.00, 0.00, 2.00\\)\n.*\n.*\n.*\n.*currState=CROUCHWALKING", output);
    }

    [Fact]
    public void JumpsLeaveTheFloorSteerWeaklyInTheAirAndEndOnLanding()
    {
        string output = Play("click Free Mode\nwait 0.1\npress Jump\nrelease Jump\ninspect Player\naxis Vertical 1\ninspect Player\naxis Vertical 0\nwait 2\ninspect Player\n" +
            "axis Vertical 1\npress Sprint\nwait 0.1\nrelease Jump\npress Jump\ninspect Player\n");
        Assert.Matches("velocity \\(0.00, 6.12, 0.00\\)\n.*\n.*\n.*\n.*currState=JUMPING", output);
        // The next frame's step takes 0.1962 off the jump's 6.12, leaving 5.92, and air steering
        // adds only 0.40 forward.
        Assert.Matches("velocity \\(0.00, 5.92, 0.40\\)", output);
        Assert.Matches("position \\([-\\d.]+, 0.00, [-\\d.]+\\) .*\n.*\n.*\n.*\n.*currState=STANDING prevState=JUMPING", output);
        Assert.Matches("velocity \\(0.00, 7.75, 8.00\\)\n.*\n.*\n.*\n.*currState=JUMPING prevState=SPRINTING", output);
    }

    [Fact]
    public void AChargedCrouchLungesAlongTheView()
    {
        string output = Play("click Free Mode\naxis Mouse Y 1\nwait 1\naxis Mouse Y 0\nwait 1\npress Crouch\nwait 1.2\npress Jump\nrelease Jump\ninspect Player\nwait 3\ninspect Player\n");
        Assert.Contains("rotation (300.00, 0.00, 0.00) velocity (0.00, 10.29, 6.85)", output);
        Assert.Matches("position \\(0.00, 0.00, 14.\\d\\d\\) .*\n.*\n.*\n.*\n.*currState=STANDING prevState=JUMPING", output);
    }

    [Fact]
    public void TheRoomViewFollowsTheMouseSmoothlyWithinItsLimits()
    {
        string output = Play("click Free Mode\naxis Mouse X 1\ninspect Player\nwait 0.1\ninspect Player\naxis Mouse X 0\naxis Mouse Y 1\nwait 3\ninspect Player\n");
        var lines = output.Split('\n').Where(l => l.StartsWith("Player")).ToArray();
        // 2 degrees of yaw after the one frame of the axis command and 7 after five more; the
        // pitch stops at 300.
        Assert.Equal(2, Read(lines[0], "Player", "rotation")[1], 2);
        Assert.Equal(7, Read(lines[1], "Player", "rotation")[1], 2);
        Assert.Equal(300, Read(lines[2], "Player", "rotation")[0], 2);
    }

    [Theory]
    [InlineData(0, 1, 10, 350, 275)]
    [InlineData(1, 2, 20, 20, 85)]
    public void NewMouseLookTurnsAtOnceWithinItsLimits(int invertY, int sensitivity, float yaw, float pitch, float limit)
    {
        // This theory runs in the test process. A fresh current directory gives PlayerPrefs a new
        // file, but its dictionary is cached for the process and keeps the first case's keys,
        // which both cases overwrite.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        PlayerPrefs.SetInt("InvertY", invertY);
        PlayerPrefs.SetInt("Sensitivity", sensitivity);
        var look = new GameObject("Head").AddComponent<NewMouseLook>();
        Input.axes["Mouse X"] = Input.axes["Mouse Y"] = 1;
        look.Start();
        // One Update turns at once by 10 degrees per unit of sensitivity: yaw 10 or 20, pitch 350
        // (10 up) or, inverted at sensitivity 2, 20.
        look.Update();
        Assert.Equal(pitch, look.transform.rotation.eulerAngles.x, 2);
        Assert.Equal(yaw, look.transform.rotation.eulerAngles.y, 2);
        for (int i = 0; i < 10; i++) look.Update();
        // Ten more Updates reach the limit: 275, which is 85 above level, or 85 below.
        Assert.Equal(limit, look.transform.rotation.eulerAngles.x, 2);
    }
}
