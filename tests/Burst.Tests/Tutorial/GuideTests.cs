using System;
using System.Linq;
using Assets.Scripts.EnumValues;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Tutorial
{
    public class GuideTests : TutorialHost
    {
        private static void Tap()
        {
            Player.Step();
            Player.Tap();
            Player.Step();
            Player.Step();
        }

        /// <summary>
        /// The end of the basic tutorial as its navigator lays it out: a tap shows the first line,
        /// the line is over a second later (the tap prompt shows; taps before that do nothing),
        /// the next tap shows the next line, and a while after the last line the balloon goes.
        /// </summary>
        [Fact]
        public void TheGuideRunsItsStepsInTheOrderTheyWereSubscribed()
        {
            BeginOnTutorialData();
            var balloon = new GameObject("TutorialBalloon").AddComponent<TutorialBalloonPrefabController>();
            balloon.ClickActionSubject.Subscribe(_ => balloon.SetTutorialEndBalloonText(Voice.基本のチュートリアルはここまでですお疲れ様でした));
            balloon.VoiceEndSubject.Subscribe(_ => balloon.OnNextToVoice());
            balloon.VoiceStartSubject.Subscribe(_ => balloon.SetTutorialEndBalloonText(Voice.わからない事がありましたらヘルプページをご確認ください));
            balloon.VoiceEndSubject.Subscribe(_ => balloon.OnNextToVoice());
            balloon.VoicedEndDelaySubject.Subscribe(_ => balloon.gameObject.SetActive(false));

            Wait(1.5f);
            Assert.Equal(string.Empty, balloon.VoiceBalloonText.text);

            Tap();
            Assert.Equal("基本のチュートリアルはここまでです。" + Environment.NewLine + "お疲れ様でした。", balloon.VoiceBalloonText.text);
            Assert.False(balloon.TapTransform.gameObject.activeSelf);
            Tap();
            Assert.StartsWith("基本の", balloon.VoiceBalloonText.text);

            Wait(1.1f);
            Assert.True(balloon.TapTransform.gameObject.activeSelf);
            Tap();
            Assert.Equal("わからない事がありましたら" + Environment.NewLine + "ヘルプページをご確認ください。", balloon.VoiceBalloonText.text);
            Assert.True(balloon.gameObject.activeSelf);

            Wait(2.2f);
            Assert.True(balloon.TapTransform.gameObject.activeSelf);
            Assert.False(balloon.gameObject.activeSelf);
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// The battle's lines about the upper screen sit low, those asking for the command buttons
        /// sit high; a voice that is no battle line hides the balloon.
        /// </summary>
        [Theory]
        [InlineData(nameof(Voice.上画面右側があなたのパーティで左側が相手のパーティです), true, -620f)]
        [InlineData(nameof(Voice.キャラクターコマンドを上方向にフリックしましょう), true, 400f)]
        [InlineData(nameof(Voice.基本のチュートリアルはここまでですお疲れ様でした), false, 0f)]
        public void BattleLinesArePlacedClearOfWhatTheyExplain(string voice, bool shown, float y)
        {
            BeginOnTutorialData();
            var balloon = new GameObject("TutorialBalloon").AddComponent<TutorialBalloonPrefabController>();

            balloon.SetBattleBalloonTransform((Voice)Enum.Parse(typeof(Voice), voice));

            Assert.Equal(shown, balloon.gameObject.activeSelf);
            Assert.Equal(y, balloon.CurrenTransform.localPosition.y);
            Assert.Equal(shown, balloon.VoiceBalloonText.text.Length > 0);
        }

        /// <summary>
        /// The battle tutorial's frames: both parties for the upper screen, the five commands, the
        /// four outer commands for the burst flick, none for a plain line; an enemy slot puts the
        /// first frame over that enemy.
        /// </summary>
        [Theory]
        [InlineData(nameof(Voice.上画面右側があなたのパーティで左側が相手のパーティです), new[] { 0, 1 }, "あなたのパーティ")]
        [InlineData(nameof(Voice.下画面のキャラクターコマンドをタップする事でそのキャラクターが), new[] { 0, 1, 2, 3, 4 }, "")]
        [InlineData(nameof(Voice.キャラクターコマンドを上方向にフリックしましょう), new[] { 0, 1, 2, 3 }, "")]
        [InlineData(nameof(Voice.それでは相手を全滅させましょう), new int[0], "")]
        public void FramesShowWhatEachLineTalksAbout(string voice, int[] shown, string firstLabel)
        {
            BeginOnTutorialData();
            var frame = Frame();
            frame.SetDescCursor(Voice.ガード中はダメージを大幅に軽減する事ができますがそのターンは攻撃に参加できなくなります);

            frame.SetDescCursor((Voice)Enum.Parse(typeof(Voice), voice));

            Assert.Equal(shown, Enumerable.Range(0, 5).Where(i => frame.CurrenTransforms[i].gameObject.activeSelf));
            Assert.Equal(firstLabel, frame.DescriptionTexts[0].text);

            frame.SetEnemyCursor(DeckPosition.Position3);
            Assert.True(frame.CurrenTransforms[0].gameObject.activeSelf);
            Assert.Equal(new Vector3(-210f, 80f, 0f), frame.CurrenTransforms[0].localPosition);
        }

        private static TutorialFramePrefabController Frame()
        {
            var frame = new GameObject("TutorialFrame").AddComponent<TutorialFramePrefabController>();
            var frames = Enumerable.Range(0, 5).Select(i => new GameObject("Frame" + i)).ToArray();
            frame.CurrenTransforms = frames.Select(x => (RectTransform)x.transform).ToArray();
            frame.DescriptionTexts = frames.Select(x => new GameObject("Text").AddComponent<UnityEngine.UI.Text>()).ToArray();
            frame.DescriptionImages = frames.Select(x => x.AddComponent<UnityEngine.UI.Image>()).ToArray();
            frame.CurrentCanvasGroups = frames.Select(x => x.AddComponent<CanvasGroup>()).ToArray();
            return frame;
        }
    }
}
