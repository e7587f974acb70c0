/*
 * Lights each firework of the menu grid and follows its effects, sounds, materials and transform,
 * frame by frame, through each stage. Effects are looked up by name among objects tagged Exp and
 * under the firework's own hierarchy, because an effect may be spawned at scene level as a clone
 * or may live inside the prefab. The tests wait on conditions with Play.Until and on time with
 * Device.Wait, so the assertions pin both the order of the stages and their timing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FireworkTests
{
    // Grid order: 1 rocket, 2 firecracker, 3 spinner, 4 cake, 5 korsar, 6 smoke, 7 volley, 8 confetti, 9 sparkler.

    static AudioSource Sound(Component pyro, int child) => pyro.transform.GetChild(child).GetComponent<AudioSource>();

    /// <summary>
    /// Searches the Exp-tagged objects first, then the owner and all of its descendants. A match
    /// takes the plain name or the name Unity gives an instantiated copy, and First throws when
    /// none matches, which fails the test.
    /// </summary>
    static ParticleSystem Effect(Component owner, string name) =>
        GameObject.FindGameObjectsWithTag("Exp").Concat(AllUnder(owner.transform)).First(g => g.name == name || g.name == name + "(Clone)").GetComponent<ParticleSystem>();

    static IEnumerable<Transform> Children(Component c) => Enumerable.Range(0, c.transform.childCount).Select(c.transform.GetChild);

    /// <summary>
    /// This is a pre-order walk: the object itself comes first, then each child's subtree in index
    /// order.
    /// </summary>
    static IEnumerable<GameObject> AllUnder(Transform t) =>
        new[] { t.gameObject }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => AllUnder(t.GetChild(i))));

    [Fact]
    public void TheFuseBurnsDownThenHandsOn()
    {
        var pyro = Play.Light(1, out _);
        var fuse = Play.Fuse(pyro);
        var audio = fuse.GetComponent<AudioSource>();
        // One frame after lighting, the fuse's sparks, smoke and sound must all be running.
        Device.Wait(Device.Step);
        var fire = Effect(fuse, "fuse_sparks");
        Assert.True(fire.isPlaying && Effect(fuse, "fuse_smoke").isPlaying && audio.isPlaying);

        // When the sparks stop, the fuse is expected to have burned down to about 0.15 local
        // height, with its sound at half volume and pitch 1.5, but fit_stop must still be false.
        Play.Until(() => !fire.isPlaying);
        Assert.True(fuse.transform.localPosition.y <= 0.151f);
        Assert.Equal(0.5f, audio.volume);
        Assert.Equal(1.5f, audio.pitch);
        Assert.False(fuse.fit_stop);

        // fit_stop must follow soon after, and by then the sound has stopped and its volume is
        // back at 1.
        Play.Until(() => fuse.fit_stop, 1.1f);
        Assert.False(audio.isPlaying);
        Assert.Equal(1f, audio.volume);
    }

    [Fact]
    public void TheRocketClimbsThenBursts()
    {
        var pyro = Play.Light(1, out _);
        var audio = Sound(pyro, 0);
        Play.Until(() => Play.Fuse(pyro).fit_stop);
        // Half a second after the fuse ends, the rocket must be in flight, with its flame playing,
        // the whistle clip set and a height above 1.
        Device.Wait(0.5f);
        Assert.True(Effect(pyro, "rocket_flame").isPlaying);
        Assert.Equal("launch_whistle", audio.clip.name);
        Assert.True(pyro.transform.position.y > 1);

        // The burst appears tagged Exp above height 10, and the rocket body is expected at (0, -2,
        // 0) with its sound switched to the crackle clip.
        Play.Until(() => GameObject.FindGameObjectsWithTag("Exp").Length > 0, 3);
        var burst = Effect(pyro, "rocket_burst");
        Assert.True(burst.isPlaying && Effect(pyro, "burst_smoke").isPlaying);
        Assert.True(burst.transform.position.y > 10);
        Assert.Equal(new Vector3(0, -2, 0), pyro.transform.position);
        Assert.Equal("crackle", audio.clip.name);
    }

    [Fact]
    public void TheCakeFiresRowByRowInAZigzagWithEachCharge()
    {
        var pyro = Play.Light(4, out _);
        var shells = new List<Transform>();
        var starts = new List<Vector3>();
        var charges = new string[9];
        var seen = new HashSet<Transform>();
        // Frames are stepped one at a time so each new child is caught in the frame it appears,
        // and seen.Add lets each child through only once. A charge is matched to a live shell at
        // the same position; the s != null check skips shells that are already destroyed.
        for (int f = 0; f < 30 * 14; f++)
        {
            Host.Frame(Device.Step);
            foreach (Transform c in Children(pyro).Where(seen.Add))
                if (c.name == "shell(Clone)")
                {
                    shells.Add(c);
                    starts.Add(c.localPosition);
                }
                else if (c.name.StartsWith("charge_"))
                    charges[shells.FindIndex(s => s != null && s.position == c.position)] = c.name;
        }

        // The shells zigzag: row 0 runs left to right, row 1 right to left and row 2 left to right
        // again. Integer division i / 3 gives the row, so shell 5 is in row 1 with z 0 and x -0.3.
        float[] xs = { -0.3f, 0, 0.3f, 0.3f, 0, -0.3f, -0.3f, 0, 0.3f };
        Assert.Equal(9, starts.Count);
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(xs[i], starts[i].x, 3);
            Assert.Equal(-0.3f + 0.3f * (i / 3), starts[i].z, 3);
        }
        // The substring drops the 7-character "charge_" prefix and the 7-character "(Clone)"
        // suffix, so "charge_peony(Clone)" gives "peony".
        Assert.Equal(new[] { "peony", "crackle", "shell", "peony", "crackle", "shell", "finale", "finale", "finale" },
            charges.Select(c => c.Substring(7, c.Length - 14)));
        // By the end every shell must be destroyed, which Unity's overloaded comparison reports as
        // equal to null.
        Assert.All(shells, s => Assert.True(s == null));
    }

    [Fact]
    public void ShellSoundsFollowTheChargeTag()
    {
        var pyro = Play.Light(4, out _);
        var reports = new List<string>();
        var sources = new HashSet<AudioSource>();
        // Shell audio sources are gathered as each shell appears, and every playing clip is logged
        // each frame until shell_report is heard; burst and crackle must have been heard by then.
        Play.Until(() =>
        {
            foreach (Transform s in Children(pyro).Where(c => c.name == "shell(Clone)"))
                sources.Add(s.GetComponent<AudioSource>());
            foreach (var a in sources.Where(a => a != null && a.clip != null && a.isPlaying))
                reports.Add(a.clip.name);
            return reports.Contains("shell_report");
        });

        Assert.Contains("burst", reports);
        Assert.Contains("crackle", reports);
    }

    [Fact]
    public void TheFirecrackerExplodesOnceAndLeavesABurnMark()
    {
        var pyro = Play.Light(2, out _);
        Play.Until(() => Play.Fuse(pyro).fit_stop);
        Device.Wait(Device.Step);

        Assert.True(Effect(pyro, "firecracker_flash").isPlaying && Effect(pyro, "firecracker_debris").isPlaying);
        Assert.Equal("bang", Sound(pyro, 1).clip.name);
        var mark = GameObject.FindGameObjectsWithTag("Exp").Single(g => g.name == "burn_mark(Clone)");
        // The firecracker's burn mark is expected at scale 2.5, and the body moved down to y -1.
        Assert.Equal(new Vector3(2.5f, 2.5f, 1), mark.transform.localScale);
        Assert.Equal(-1, pyro.transform.position.y, 1);

        // A further second must not spawn a second burn mark.
        Device.Wait(1);
        Assert.Single(GameObject.FindGameObjectsWithTag("Exp"), g => g.name == "burn_mark(Clone)");
    }

    [Fact]
    public void TheKorsarBurnsThenBlasts()
    {
        var pyro = Play.Light(5, out _);
        Device.Wait(Device.Step);
        ParticleSystem flame = Effect(pyro, "korsar_flame"), sparks = Effect(pyro, "korsar_sparks"), smoke = Effect(pyro, "korsar_smoke");
        Assert.True(flame.isPlaying && sparks.isPlaying && smoke.isPlaying && pyro.GetComponent<AudioSource>().isPlaying);

        // The korsar's stages end in order: first the flame, then the sparks, then the smoke, each
        // while the next one still plays.
        Play.Until(() => !flame.isPlaying);
        Assert.True(sparks.isPlaying);
        // When the flame ends, the texture offset of the second material is expected to be at
        // 0.125 on x.
        Assert.Equal(new Vector2(0.125f, 0), pyro.GetComponent<Renderer>().materials[1].mainTextureOffset);
        Play.Until(() => !sparks.isPlaying);
        Assert.True(smoke.isPlaying);

        Play.Until(() => !smoke.isPlaying);
        Assert.True(Effect(pyro, "korsar_blast").isPlaying);
        Assert.Equal("bang", pyro.GetComponent<AudioSource>().clip.name);
        // The korsar leaves a smaller burn mark than the firecracker: 1.5 against 2.5.
        Assert.Equal(new Vector3(1.5f, 1.5f, 1), GameObject.FindGameObjectsWithTag("Exp").Single(g => g.name == "burn_mark(Clone)").transform.localScale);
        Assert.Equal(-1, pyro.transform.position.y, 1);
    }

    [Fact]
    public void TheSpinnerSpinsDriftsAndBursts()
    {
        // A second spinner, placed by a layout away from the origin, is the one lit.
        Play.Pick(out var scene, 3);
        var pyro = Play.StartLayout(scene);
        var spot = new Vector2(450, 400);
        // Releasing the drag at the spot installs the layout there, and tapping the same spot
        // lights it.
        Device.Drag(Play.Edge, spot);
        Vector3 placed = pyro.transform.position;
        Device.Tap(spot);
        Assert.True(pyro.activ);
        var audio = Sound(pyro, 1);
        Play.Until(() => Play.Fuse(pyro).fit_stop);
        Device.Wait(2 * Device.Step);

        // Once burning, the spinner has lost its stand child and plays one of three whirl clips.
        Assert.Null(pyro.transform.Find("stand"));
        Assert.True(Effect(pyro, "spinner_fire").isPlaying);
        Assert.Contains(audio.clip.name, new[] { "whirl_1", "whirl_2", "whirl_3" });
        float yaw = pyro.transform.eulerAngles.y;
        Device.Wait(2);
        Assert.NotEqual(yaw, pyro.transform.eulerAngles.y);
        // After 2 seconds it must have turned and risen above 0.5.
        Assert.True(pyro.transform.position.y > 0.5f);
        // Half a second of drift at up to 5 a second on each axis.
        Assert.True(Play.Distance(new Vector3(pyro.transform.position.x, 0, pyro.transform.position.z), placed) < 5);

        // It ends on the pop clip, with the burst playing, the fire stopped and the body moved to
        // y -1.
        Play.Until(() => audio.clip.name == "pop", 1.5f);
        Assert.True(Effect(pyro, "spinner_burst").isPlaying);
        Assert.False(Effect(pyro, "spinner_fire").isPlaying);
        Assert.Equal(-1, pyro.transform.position.y, 3);
    }

    [Fact]
    public void TheSmokeRunsForItsLifeTime()
    {
        var pyro = Play.Light(6, out _);
        Play.Until(() => Play.Fuse(pyro).fit_stop);
        Device.Wait(Device.Step);
        var cloud = Effect(pyro, "smoke_cloud");
        var audio = Sound(pyro, 1);
        Assert.True(cloud.isPlaying && audio.isPlaying);
        // The smoke's sound is expected at volume 0.8.
        Assert.Equal(0.8f, audio.volume);

        // The cloud is still playing at 3.9 seconds plus a frame, and it must stop soon after,
        // taking its sound with it.
        Device.Wait(3.9f);
        Assert.True(cloud.isPlaying);
        Play.Until(() => !cloud.isPlaying, 1.2f);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void TheVolleyTubePlaysAfterItsFuse()
    {
        var pyro = Play.Light(7, out _);
        var volley = Effect(pyro, "volley");

        // The volley lags the fuse by exactly one frame: it is not playing in the frame fit_stop
        // turns true, and it is playing in the next.
        Play.Until(() => Play.Fuse(pyro).fit_stop);
        Assert.False(volley.isPlaying);
        Device.Wait(Device.Step);
        Assert.True(volley.isPlaying);
    }

    [Fact]
    public void ConfettiFiresWhenLit()
    {
        var pyro = Play.Light(8, out _);
        Device.Wait(Device.Step);

        // Confetti has no wait for a fuse: one frame after lighting, the cap is gone, the shower
        // plays and the pop clip is set.
        Assert.Null(pyro.transform.Find("cap"));
        Assert.True(Effect(pyro, "confetti_shower").isPlaying);
        Assert.Equal("confetti_pop", pyro.GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void TheSparklerBurnsDownItsCoating()
    {
        var pyro = Play.Light(9, out _);
        var sparkler = pyro.GetComponent<BENGAL>();
        var audio = pyro.GetComponent<AudioSource>();
        // After 5 seconds the coating offset must lie between 0.33 and 0.35, the third material's
        // vertical texture offset must equal it exactly, and the fire must have moved below local
        // height 0.7.
        Device.Wait(5);
        Assert.True(sparkler.fire.isPlaying && audio.isPlaying);
        Assert.InRange(sparkler.offset, 0.33f, 0.35f);
        Assert.Equal(sparkler.offset, pyro.GetComponent<Renderer>().materials[2].mainTextureOffset.y);
        Assert.True(sparkler.fire.transform.localPosition.y < 0.7f);

        // Past an offset of 0.72 the sound is expected to be fading, between volume 0.4 and 0.7;
        // the fire then stops with the offset at 0.74 or more and the sound silent.
        Play.Until(() => sparkler.offset > 0.72f);
        Assert.InRange(audio.volume, 0.4f, 0.7f);
        Play.Until(() => !sparkler.fire.isPlaying, 2);
        Assert.True(sparkler.offset >= 0.74f);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void TheCakeIsTiltedAtRandomWithItsFirstChildLevel()
    {
        var pyro = Play.Pick(out _, 4);

        // The cake's up vector must lie within 6 degrees of world up, the cosine of 4 × 1.5
        // degrees, while its first child stays at zero rotation in world space.
        Vector3 up = pyro.transform.rotation * Vector3.up;
        Assert.True(Vector3.Dot(up, Vector3.up) > System.Math.Cos(4 * 1.5 * Mathf.Deg2Rad));
        Assert.Equal(Vector3.zero, pyro.transform.GetChild(0).eulerAngles);
    }
}
