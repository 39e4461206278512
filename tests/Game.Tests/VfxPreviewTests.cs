using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The ability effects preview (scene VfxPreview), played through its launcher as its buttons play
/// it; the lobby is loaded back at the end.
/// </summary>
public class VfxPreviewTests
{
    private static Transform[] Effects(string name) =>
        Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();

    [Fact]
    public void PreviewStepsThroughCreaturesAndPlaysTheirEffectsOnTestTeams()
    {
        TestGame.Start();
        GameManager.PopupCloseAll();
        GameManager.LoadScene("VfxPreview");
        TestGame.Do("wait 1");
        try
        {
            TorvonoVfxPlayingField field = TorvonoVfxLauncher.Instance._playingField;
            string[] ids = Database.Characters.characters.Select(c => c.id).ToArray();
            Assert.Equal(ids[0], field.fcombatCreatures[1].MetaData.BodyId);

            // Left of the first is the last, the boss with a low hit points effect.
            TestGame.Press("SwitchToLeftButton");
            Assert.Equal(ids.Last(), field.fcombatCreatures[1].MetaData.BodyId);
            Assert.Contains("LowHpAbilityButton", TestGame.Do("show TorvonoVfxLauncher"));

            // A team of one against the boss and one more, on the next tile.
            TestGame.Do("set TorvonoVfxLauncher.friendlySizeDd.value 0");
            TestGame.Do("set TorvonoVfxLauncher.enemySizeDd.value 1");
            TestGame.Press("AgienstBossButton");
            TestGame.Press("ChangeEnvironmentButton");
            Assert.StartsWith("desert", field.currentTile.name);
            Assert.Equal(ids.Last(), field.fcombatCreatures.Single().MetaData.BodyId);
            Assert.Equal(2, field.ecombatCreatures.Count);
            Assert.True(field.ecombatCreatures[0].MetaData.isBoss);
            CombatCreatureController rolled = field.ecombatCreatures[1];
            TestGame.Press("RandomizeButton");
            Assert.NotSame(rolled, field.ecombatCreatures[1]);

            TestGame.Do("wait 0.5");
            TestGame.Press("BasicButton");
            Assert.Single(Effects("HitEffect"));
            TestGame.Press("LowHpAbilityButton");
            Assert.Empty(Effects("HitEffect"));
            Assert.Single(Effects("SpawnEffect"));
            TestGame.Do("wait 11");
            Assert.Empty(Effects("SpawnEffect"));

            // A projectile with no hit effect still plays its hit sound where it lands.
            List<TorvonoVfxSystem.TorvonoVfxSequenceItem> basic = Database.Characters.GetCombatAction("direct_attack").vfxList[0].FxList;
            TorvonoVfxSystem.TorvonoVfxSequenceItem hit = basic[0];
            basic[0] = new TorvonoVfxSystem.TorvonoVfxSequenceItem { vfxType = TorvonoVfxSystem.TorvonoVfxType.Projectile, projectilePrefab = hit.effectPrefab, OnHitSound = Database.Audio.BossExplode };
            try
            {
                TestGame.Press("BasicButton");
                TestGame.Do("wait 1");
                Assert.Contains(GameManager.Audio.GetComponentsInChildren<AudioSource>(), source => source.isPlaying && source.clip == Database.Audio.BossExplode.clips[0]);
            }
            finally
            {
                basic[0] = hit;
            }

            // Right of the last is the first, then the next puts its aura on itself.
            TestGame.Press("SwitchToRightButton");
            TestGame.Press("SwitchToRightButton");
            TestGame.Do("wait 0.5");
            TestGame.Press("RunButton");
            Assert.Equal(field.fcombatCreatures.Single().Body.transform, Effects("AuraEffect").Single().parent);
            TestGame.Press("StopAllButton");
            Assert.Empty(Effects("AuraEffect"));
            Assert.NotEmpty(Effects("AuraEnd"));
        }
        finally
        {
            GameManager.LoadScene("Main");
            TestGame.Do("wait 3");
        }
    }
}
