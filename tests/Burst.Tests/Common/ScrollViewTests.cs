/*
 * Drives a UIScrollViewController built on a bare GameObject after the shared start, filling each
 * row through a callback that records "row:item:index" and reading rows and dots back from the
 * view's child transforms. Each build runs the view's own coroutine under Player.RunUntil; the
 * tests then move, clear, lock or drag the view and check rows, the highlighted dot,
 * CurrentContent, the arrows and Player.Exceptions. The last test opens the sort panel through the
 * overlay manager and checks the characters GlobalObject filters and orders.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using Burst.Shared.Dto.Character;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using static Burst.Shared.Common.AppCode;

namespace Burst.Tests.Common
{
    public class ScrollViewTests : CommonHost
    {
        /// <summary>
        /// A new view is built for each test, because xUnit makes a new instance of the class for
        /// every test.
        /// </summary>
        private readonly UIScrollViewController _view;
        /// <summary>
        /// Fill callbacks in call order; a row's name is its index, so the first item gives
        /// "0:火:0".
        /// </summary>
        private readonly List<string> _filled = new List<string>();

        public ScrollViewTests()
        {
            Begin();
            // As the scenes hold it: the view sits on its content, which has the size fitter.
            var go = new GameObject("ScrollView");
            // Components are added while the object is inactive, so the view's Awake and OnEnable
            // run on activation with ScrollViewContent already set.
            go.SetActive(false);
            go.AddComponent<ContentSizeFitter>();
            _view = go.AddComponent<UIScrollViewController>();
            _view.ScrollViewContent = go;
            go.SetActive(true);
        }

        /// <summary>
        /// A wrapper coroutine yields on CreateScrollView and then sets done; the result is false
        /// if the build has not finished within RunUntil's limit of 10.
        /// </summary>
        private bool Build(ScrollViewType type, params string[] items)
        {
            var done = false;
            _view.StartCoroutine(Run());
            IEnumerator<object> Run()
            {
                yield return _view.StartCoroutine(_view.CreateScrollView(items, new GameObject("Row"), (row, item, index) => _filled.Add(row.name + ":" + item + ":" + index), type));
                done = true;
            }
            return Player.RunUntil(() => done, 10);
        }

        /// <summary>
        /// Only children whose names parse as integers count, so the arrows and other children are
        /// skipped; the order is sibling order.
        /// </summary>
        private GameObject[] Rows()
        {
            return Enumerable.Range(0, _view.transform.childCount).Select(i => _view.transform.GetChild(i).gameObject)
                .Where(x => int.TryParse(x.name, out _)).ToArray();
        }

        private string[] Dots()
        {
            // Each dot's name, with "*" added when its Image is yellow, which marks the current
            // dot: for example "0*", "1", "2".
            return Enumerable.Range(0, _view.ScrollViewDotGroup.transform.childCount)
                .Select(i => _view.ScrollViewDotGroup.transform.GetChild(i))
                .Select(x => x.name + (x.GetComponent<Image>().color == Color.yellow ? "*" : "")).ToArray();
        }

        [Fact]
        public void VerticalListBuildsARowPerItemInOrderWithItsDot()
        {
            Assert.True(Build(ScrollViewType.Vertical, "火", "水", "木"), "list not built");

            Assert.Equal(new[] { "0:火:0", "1:水:1", "2:木:2" }, _filled);
            Assert.Equal(3, _view.ContentCount);
            Assert.Equal(new[] { "0", "1", "2" }, Rows().Select(x => x.name));
            Assert.Equal(new[] { "0*", "1", "2" }, Dots());

            // Deleting index 1 leaves the other rows named "0" and "2" without renumbering them;
            // one step is run before they are read.
            _view.DeleteItem(1);
            Player.Step();
            Assert.Equal(new[] { "0", "2" }, Rows().Select(x => x.name));
            Assert.Equal(new[] { "0*", "2" }, Dots());
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>A list without a dot group still builds every row (it stopped after the first).</summary>
        [Fact]
        public void ListWithoutDotsBuildsEveryRow()
        {
            _view.ScrollViewDotGroup = null;

            Assert.True(Build(ScrollViewType.Vertical, "火", "水", "木"), "list not built");

            Assert.Equal(3, _filled.Count);
        }

        [Fact]
        public void ClearingParksTheRowsAndDotsHiddenAndGoesBackToTheFirst()
        {
            Assert.True(Build(ScrollViewType.Horizontal, "a", "b", "c"), "carousel not built");
            // CurrentContent changes at once, without waiting for the move's animation.
            _view.MoveRight();
            Assert.Equal(1, _view.CurrentContent.Value);

            // The rows are taken before clearing, because afterwards Rows() no longer finds them
            // under the view.
            var rows = Rows();
            _view.ClearContents();

            Assert.Equal(3, rows.Length);
            Assert.Equal(0, _view.CurrentContent.Value);
            Assert.Empty(Rows());
            Assert.Equal(0, _view.ScrollViewDotGroup.transform.childCount);
            // Cleared rows are kept inactive under a "TrashCan" parent instead of being destroyed.
            Assert.All(rows, x => Assert.False(x.activeSelf));
            Assert.All(rows, x => Assert.Equal("TrashCan", x.transform.parent.name));
        }

        /// <summary>The carousel steps right, wrapping round to the first, and the dot follows.</summary>
        [Fact]
        public void CarouselStepsRoundWithTheCurrentDot()
        {
            Assert.True(Build(ScrollViewType.Horizontal, "a", "b", "c"), "carousel not built");
            var seen = new List<int>();
            for (var i = 0; i < 3; i++)
            {
                _view.MoveRight();
                // The value is read right after MoveRight, and the move must finish before the
                // next one is started.
                seen.Add(_view.CurrentContent.Value);
                Assert.True(Player.RunUntil(() => !_view.IsMoving.Value, 5), "still moving");
            }

            // With three entries, 0→1→2 and then back to 0.
            Assert.Equal(new[] { 1, 2, 0 }, seen);
            Assert.Equal(new[] { "0*", "1", "2" }, Dots());
        }

        /// <summary>A two-entry carousel without arrows steps right and back again.</summary>
        [Fact]
        public void TwoEntryCarouselWithoutArrowsStepsBothWays()
        {
            Assert.True(Build(ScrollViewType.Horizontal, "a", "b"), "carousel not built");
            var seen = new List<int>();
            _view.MoveRight();
            Assert.True(Player.RunUntil(() => !_view.IsMoving.Value, 5), "still moving right");
            seen.Add(_view.CurrentContent.Value);
            _view.MoveLeft();
            Assert.True(Player.RunUntil(() => !_view.IsMoving.Value, 5), "still moving left");
            seen.Add(_view.CurrentContent.Value);
            _view.ResetPosition();

            // Only checks that right and left land on two different entries, not which entries
            // they are.
            Assert.Equal(2, seen.Distinct().Count());
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// Arrows hidden while the view is locked come back as they were when it is unlocked: with
        /// two entries, only the one toward the other entry.
        /// </summary>
        [Fact]
        public void ArrowsComeBackAsTheyWereWhenTheViewIsUnlocked()
        {
            _view.ShowButton = true;
            _view.SetActiveScrollView(true);   // as a panel's OnEnable does before its first build
            Assert.True(Build(ScrollViewType.Horizontal, "a", "b"), "carousel not built");
            // The arrows whose Image is active and enabled, joined by commas; "" when none are
            // shown.
            string Shown() => string.Join(",", new[] { "LeftArrow", "RightArrow" }.Where(x => _view.transform.Find(x).GetComponent<Image>().isActiveAndEnabled));

            Assert.Equal("RightArrow", Shown());
            _view.SetActiveScrollView(false);
            // Locking twice checks that a repeated lock does not lose the arrow state it restores
            // on unlock.
            _view.SetActiveScrollView(false);
            Assert.Equal("", Shown());
            _view.SetActiveScrollView(true);
            Assert.Equal("RightArrow", Shown());
            _view.MoveRight();
            Assert.True(Player.RunUntil(() => !_view.IsMoving.Value, 5), "still moving");
            // On the second of two entries, only the arrow back toward the first is shown.
            Assert.Equal("LeftArrow", Shown());
            Assert.Empty(Player.Exceptions);
        }

        /// <summary>
        /// A pager turns its page on a swipe of at least 120 pixels across that strays no more
        /// than 80 up or down.
        /// </summary>
        [Theory]
        [InlineData(-130f, 0f, "right")]
        [InlineData(-120f, 80f, "right")]
        [InlineData(130f, -20f, "left")]
        [InlineData(-119f, 0f, "")]
        [InlineData(-130f, 81f, "")]
        public void PagerTurnsOnAWideFlatSwipe(float x, float y, string turned)
        {
            var pages = "";
            var done = false;
            _view.StartCoroutine(Run());
            IEnumerator<object> Run()
            {
                // A one-item pager whose callbacks append "left" or "right"; an empty result means
                // no turn, and a double turn would give "rightright".
                yield return _view.StartCoroutine(_view.CreateScrollView(new[] { 1 }, new GameObject("Row"), (row, item, index) => { }, ScrollViewType.VerticalPager, () => pages += "left", () => pages += "right"));
                done = true;
            }
            Assert.True(Player.RunUntil(() => done, 10), "pager not built");

            // The same event and delta go to all three drag calls. A negative x (a drag to the
            // left) turns right; the cases at 120 and 80 show both limits are inclusive.
            var drag = new PointerEventData(null) { delta = new Vector2(x, y) };
            _view.OnBeginDrag(drag);
            _view.OnDrag(drag);
            _view.OnEndDrag(drag);

            Assert.Equal(turned, pages);
        }

        /// <summary>
        /// The sort and filter panel itself: its toggles set the element, use and shown value, its
        /// order buttons sort by them, highest or lowest first, and close the panel; with no use
        /// toggle on, no use filter.
        /// </summary>
        [Fact]
        public void SortPanelsTogglesAndOrderButtonSortTheCharactersAndCloseIt()
        {
            UserEquipCharacterDto Chara(long id, ElementType element, CharacterUseType use, int attack)
            {
                return new UserEquipCharacterDto { Id = id, AttackPower = attack, CharacterMasterDto = new CharacterMasterDto { Id = (int)id, Element = element, CharacterUseType = use } };
            }
            var global = GlobalObject.Instance;
            // Character 1 is 火/Fusion/300, 2 is 水/Fusion/500, 3 is 火/Sell/100 and 4 is
            // 火/Fusion/200.
            global.UserEquipCharacters = new[] { Chara(1, ElementType.火, CharacterUseType.Fusion, 300), Chara(2, ElementType.水, CharacterUseType.Fusion, 500), Chara(3, ElementType.火, CharacterUseType.Sell, 100), Chara(4, ElementType.火, CharacterUseType.Fusion, 200) };
            global.ResetSortConditions();
            var overlay = GlobalNavigatorOverlayManager.Instance;
            var go = new GameObject("SortSelectPanel");
            go.SetActive(false);
            var panel = go.AddComponent<SortSelectPanelController>();
            // Builds a toggle group whose toggles are named 0 to count-1, so a toggle is found by
            // the number of its value.
            ToggleGroup Group(string name, int count)
            {
                var group = new GameObject(name).AddComponent<ToggleGroup>();
                group.transform.SetParent(go.transform, false);
                for (var value = 0; value < count; value++)
                {
                    var toggle = new GameObject(value.ToString()).AddComponent<Toggle>();
                    toggle.group = group;
                    toggle.transform.SetParent(group.transform, false);
                }
                return group;
            }
            panel.ElementToggleGroup = Group("Element", 7);
            panel.ConditionToggleGroup = Group("Condition", 4);
            panel.ConditionToggleGroup.allowSwitchOff = true;   // its toggles turn off, as the panel reads
            panel.DisplayTypeToggleGroup = Group("Display", 12);
            overlay.SortSelectPanel = go;
            overlay.SetActiveSortSelectPanel(true);
            Player.Step();
            // Returns the toggle whose name is the value; it does not change the toggle.
            Toggle On(ToggleGroup group, int value) => group.GetComponentsInChildren<Toggle>().Single(x => x.name == value.ToString());

            Assert.True(On(panel.ElementToggleGroup, 0).isOn);   // opened on the stored settings
            On(panel.ElementToggleGroup, (int)ElementType.火).isOn = true;
            On(panel.ConditionToggleGroup, (int)SortCondition.強化用).isOn = true;
            On(panel.DisplayTypeToggleGroup, (int)SortDisplay.攻撃力).isOn = true;
            // Frames are stepped so the toggles' changes have run before the order button is
            // pressed.
            for (var i = 0; i < 6; i++) Player.Step();
            panel.OrderByDecendingButton.onClick.Invoke();

            // Element 火 removes character 2, the 強化用 use toggle removes 3 (Sell), and highest
            // attack first gives 1 (300), then 4 (200).
            Assert.Equal(new long[] { 1, 4 }, global.TrimedByConditionCharacters.Select(x => x.Id));
            // The order button also closes the panel.
            Assert.False(go.activeSelf);
            Assert.Equal(SortDisplay.攻撃力, global.SortDisplayReactiveProperty.Value);

            overlay.SetActiveSortSelectPanel(true);
            Assert.True(On(panel.ConditionToggleGroup, (int)SortCondition.強化用).isOn);   // reopened on the new settings
            On(panel.ConditionToggleGroup, (int)SortCondition.強化用).isOn = false;
            for (var i = 0; i < 6; i++) Player.Step();
            // With the use toggle off, only the element filter is left; the order is still highest
            // first, 300, 200, 100, without a button press.
            Assert.Equal(new long[] { 1, 4, 3 }, global.TrimedByConditionCharacters.Select(x => x.Id));
            panel.OrderByButton.onClick.Invoke();
            // Lowest first: 3 (100), 4 (200), 1 (300).
            Assert.Equal(new long[] { 3, 4, 1 }, global.TrimedByConditionCharacters.Select(x => x.Id));
            Assert.Empty(Player.Exceptions);
        }
    }
}
