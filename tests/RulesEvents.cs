using System;
using System.Linq;
using Manager;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The widgets' handlers on the static events: one each, however often a widget is shown, and
    /// none once it is destroyed. Also an empty squad slot's tap.
    /// </summary>
    [Collection("InProcess")]
    public class RulesEvents : IDisposable
    {
        private readonly GameObject _root = new GameObject("RulesEvents");

        public void Dispose()
        {
            UnityEngine.Object.DestroyImmediate(_root);
        }

        private static int Handlers(Delegate handlers, object target)
        {
            return handlers == null ? 0 : handlers.GetInvocationList().Count(handler => handler.Target == target);
        }

        /// <summary>
        /// An active widget under the root, its object holding a Button first.
        /// </summary>
        private T Widget<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.SetParent(_root.transform, false);
            go.AddComponent<Button>();
            return go.AddComponent<T>();
        }

        [Fact]
        public void WidgetsHandleEachEventOnceAndLeaveWhenDestroyed()
        {
            var holder = new GameObject("holder");
            holder.SetActive(false);
            holder.transform.SetParent(_root.transform, false);
            UnitManager.Instance = holder.AddComponent<UnitManager>();
            UnitManager.Instance.myUnits = new Unit[UnitManager.UnitCountMax];
            // An empty slot hides its row; the row is shown again, as when its list reopens.
            var row = Widget<ResInfoUnit>();
            row.gameObject.SetActive(true);
            var build = Widget<BuildButton>();
            var upgrade = Widget<UpgradeButton>();
            var total = Widget<ResGrandTotalInfo>();
            var badge = Widget<Image>().gameObject.AddComponent<RedPoint>();
            Host.RunFrame(0.02f);
            Assert.Equal(1, Handlers(ResManager.OnUpdated, row));
            Assert.Equal(1, Handlers(ResManager.OnUpdated, build));
            Assert.Equal(1, Handlers(ResManager.OnUpdated, upgrade));
            Assert.Equal(1, Handlers(ResManager.OnUpdated, total));
            Assert.Equal(1, Handlers(RedPoint.OnUpdate, badge));

            foreach (Component widget in new Component[] { row, build, upgrade, total, badge })
            {
                UnityEngine.Object.DestroyImmediate(widget.gameObject);
                Assert.Equal(0, Handlers(ResManager.OnUpdated, widget));
            }
            Assert.Equal(0, Handlers(RedPoint.OnUpdate, badge));
            Assert.Equal(0, Handlers(RedPoint.OnMustUpdate, badge));
            Assert.Equal(0, Handlers(SaveManager.onSave, badge));
        }

        [Fact]
        public void AnEmptySquadSlotOpensNoDetails()
        {
            UnitInfo.Instance = Widget<UnitInfo>();
            UnitInfo.Instance.gameObject.SetActive(false);
            Widget<UnitInfoMini>().ShowUnitInfo();
            Assert.False(UnitInfo.Instance.gameObject.activeSelf);
        }
    }
}
