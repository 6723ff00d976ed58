/*
 * Drives BgmController, SystemSeController and GlobalAudioMixer through the simulated player and
 * checks clips, mixer groups, volumes and asset bundle requests. Each case waits with RunUntil for
 * the asynchronous bundle load before it checks anything. Requests lists "path status" entries, so
 * counting them shows how often a bundle was fetched.
 */
using Assets.Scripts.Core.ClientCache;
using Assets.Scripts.EnumValues;
using Burst.Tests.Start;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Common
{
    public class SoundTests : CommonHost
    {
        /// <summary>
        /// The first track starts in the second mixer group; the next one cross-fades into the
        /// first group while the second fades out to silence.
        /// </summary>
        [Fact]
        public void BgmPlaysEachTracksClipAndCrossFadesBetweenTheTwoGroups()
        {
            Begin();
            var mixer = GlobalAudioMixer.Instance;
            Player.Step();

            BgmController.Play(BGM.メインテーマ);
            // The title music's bundle loads asynchronously, so the wait is for the source to
            // start playing.
            Assert.True(Player.RunUntil(() => BgmController.Source.isPlaying, 10), "no title music");
            var title = BgmController.Source;
            Assert.Equal("1", title.clip.name);
            Assert.True(title.loop);
            Assert.Same(mixer.BgmTable2Group, title.outputAudioMixerGroup);

            BgmController.Play(BGM.ホームテーマ, fadeOutTime: 0.2f);
            Assert.True(Player.RunUntil(() => BgmController.Source != title && BgmController.Source.isPlaying, 10), "no home music");

            // Reads the exposed mixer parameter named after the group plus "Volume". A missing
            // parameter gives NaN, which never equals 0, so the wait fails.
            float Volume(AudioMixerGroup group) { float v; return mixer.Mixer.GetFloat(group.name + "Volume", out v) ? v : float.NaN; }
            // 0 dB on the first group marks the end of the fade-in.
            Assert.True(Player.RunUntil(() => Volume(mixer.BgmTable1Group) == 0f, 5), "home music not faded in");

            Assert.Equal("2", BgmController.Source.clip.name);
            Assert.Same(mixer.BgmTable1Group, BgmController.Source.outputAudioMixerGroup);
            // -80 dB is the silence the second group fades to.
            Assert.Equal(-80f, Volume(mixer.BgmTable2Group));
            // Only the first track's bundle is checked here: it is fetched once, with status 200.
            Assert.Equal(new[] { "/assetbundles/Android/bgm/1 200" }, Requests("/assetbundles/Android/bgm/1"));
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>The saved battle sound level reaches the mixer at start, as the other levels do.</summary>
        [Fact]
        public void SavedBattleSeVolumeReachesTheMixerAtStart()
        {
            StartHost.Begin(StartHost.DataRoot);
            // The value is saved before the startup scene is created, so it is already there when
            // the mixer levels are applied.
            PlayerPrefs.SetFloat(PlayerPrefsKey.SettingBattleSeVolume, -30f);
            StartHost.CreateStartupScene();
            Player.Step();

            float volume;
            Assert.True(GlobalAudioMixer.Instance.Mixer.GetFloat("BattleSEVolume", out volume));
            Assert.Equal(-30f, volume);
        }

        /// <summary>The title's bird sound and the button sound each load their own clip, once.</summary>
        [Fact]
        public void SystemSePlaysItsClipOnTheSystemSeGroupAndKeepsItForTheScene()
        {
            Begin();
            var mixer = GlobalAudioMixer.Instance;
            var se = SystemSeController.Instance;
            Player.Step();

            // The button plays twice; the second play must reuse the clip, which the
            // single-request checks at the end confirm.
            foreach (var (sound, clip) in new[] { (SystemSE.バードサウンド, "bird"), (SystemSE.ボタン, "button"), (SystemSE.ボタン, "button") })
            {
                SystemSeController.Play(sound);
                // The child holding the AudioSource is named by the sound's enum value as an
                // integer.
                AudioSource Audio() { var t = se.transform.Find(((int)sound).ToString()); return t == null ? null : t.GetComponent<AudioSource>(); }
                Assert.True(Player.RunUntil(() => Audio() != null && Audio().clip != null && Audio().clip.name == clip, 10), "no " + clip);
                var audio = Audio();
                Assert.Same(mixer.SystemSeGroup, audio.outputAudioMixerGroup);
                Assert.False(audio.loop);
            }

            Assert.Single(Requests("/assetbundles/Android/se/bird"));
            Assert.Single(Requests("/assetbundles/Android/se/button"));
        }
    }
}
