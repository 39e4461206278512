using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of AudioManager's voices: each sound owns a pool of voices, capped by its maxVoices;
/// and the lobby's ambience, played only near its emitter.
/// </summary>
public class AudioTests
{
    public AudioTests()
    {
        TestGame.Start();
    }

    [Fact]
    public void ASoundPlayedMoreTimesThanItsCapKeepsItsVoicesAndReusesOneOnceItEnds()
    {
        AudioData sound = Database.Audio.FootGrass;
        EngineLoop.Run(sound.clips[0].length + 0.1f);

        var played = new List<AudioEvent>();
        for (int i = 0; i < sound.maxVoices + 2; i++)
        {
            played.Add(sound.Play());
            EngineLoop.Step(1f / 30f);
        }

        List<AudioEvent> voices = played.Where(voice => voice != null).Distinct().ToList();
        Assert.Equal(sound.maxVoices, voices.Count);
        Assert.All(voices, voice => Assert.True(voice.IsBusy));
        Assert.Null(played[played.Count - 1]);

        EngineLoop.Run(sound.clips[0].length);
        Assert.Contains(sound.Play(), voices);
    }

    [Fact]
    public void OnTheFirstStartTheLobbyAmbienceStopsFarFromItsEmitterAndPlaysNearIt()
    {
        // A game of its own, so that this is its first start: the player walks away, then back.
        (string output, _) = TestGame.StartApart("wait 3\ncall GameManager.PopupCloseAll\nclick 960 5\nwait 3\nshow AudioAmbienceEvent\nclick 960 1000\nwait 4\nshow AudioAmbienceEvent\n",
            Directory.CreateTempSubdirectory().FullName);

        Assert.Equal(new[] { "AmbienceEmitter", "AmbienceEmitter  [playing lobby_ambience]" },
            Regex.Matches(output, "AmbienceEmitter.*").Select(match => match.Value));
    }
}
