/*
 * Checks the opening sequence: an OpeningController added to a fresh object with an Animator
 * starts background music, then reports it is finished only after at least four seconds of game
 * time, with the music's mixer volume driven down to silence.
 */
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Burst.Tests.Tutorial
{
    public class OpeningTests : TutorialHost
    {
        /// <summary>
        /// The opening plays its own music and says it is over only after a second's wait and the
        /// music's three-second fade to silence.
        /// </summary>
        [Fact]
        public void OpeningPlaysItsMusicAndEndsOnceTheMusicHasFadedOut()
        {
            BeginOnTutorialData();
            Player.ClockRate = 4;
            var mixer = GlobalAudioMixer.Instance;
            var go = new GameObject("Opening");
            go.AddComponent<Animator>();
            var start = Time.time;
            var opening = go.AddComponent<OpeningController>();

            Assert.True(Player.RunUntil(() => BgmController.Source != null && BgmController.Source.isPlaying, 10), "no opening music");
            Assert.Equal("8", BgmController.Source.clip.name);
            Assert.False(opening.IsFinishedOpening.Value);

            Assert.True(Player.RunUntil(() => opening.IsFinishedOpening.Value, 10), "the opening never ended");
            // One second's wait plus the three-second fade gives this four-second floor, measured
            // from before the controller was added.
            Assert.True(Time.time - start >= 4f);
            float volume;
            Assert.True(mixer.Mixer.GetFloat(BgmController.Source.outputAudioMixerGroup.name + "Volume", out volume));
            // -80 dB is the Unity mixer's floor, so the music is silent; the exposed parameter is
            // the output group's name followed by "Volume".
            Assert.Equal(-80f, volume);
            Assert.Empty(Player.Exceptions);
        }
    }
}
