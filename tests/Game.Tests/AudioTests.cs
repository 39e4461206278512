using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of AudioManager's voices: each sound owns a pool of voices, capped by its maxVoices.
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
}
