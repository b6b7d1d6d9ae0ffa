/*
 * Drives MapScale with the host's simulated touches, one frame at a time. The hierarchy is a
 * ScrollRect root, a viewport child holding the map, and a MapScale sibling pointed at the scroll
 * rect. The map starts at scale 0.9 and position (100, 50). Dispose clears the touches and
 * destroys the root, so later tests start with no fingers down.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// MapScale's two-finger pinch on the first grandchild of its ScrollRect.
    /// </summary>
    [Collection("InProcess")]
    public class RulesMapScale : IDisposable
    {
        private readonly GameObject _root = new GameObject("RulesMapScale");
        private readonly ScrollRect _scroll;
        private readonly Transform _map;

        public RulesMapScale()
        {
            Host.SetKeys();
            _scroll = _root.AddComponent<ScrollRect>();
            var viewport = new GameObject("Viewport");
            viewport.transform.SetParent(_root.transform, false);
            _map = new GameObject("Map").transform;
            _map.SetParent(viewport.transform, false);
            _map.localScale = new Vector3(0.9f, 0.9f, 1);
            _map.localPosition = new Vector3(100, 50, 0);
            var scale = new GameObject("MapScale");
            scale.transform.SetParent(_root.transform, false);
            scale.AddComponent<MapScale>().scrollRect = _scroll;
        }

        public void Dispose()
        {
            Host.SetTouches();
            UnityEngine.Object.DestroyImmediate(_root);
        }

        /// <summary>
        /// One frame with two fingers the given distance apart.
        /// </summary>
        private static void Pinch(float distance, TouchPhase second = TouchPhase.Moved)
        {
            // The first finger stays at the origin and the second sits at (distance, 0), so the
            // pinch distance equals the given value.
            Host.SetTouches(new Touch { phase = TouchPhase.Moved }, new Touch { position = new Vector2(distance, 0), phase = second });
            Host.RunFrame(0.02f);
        }

        [Fact]
        public void PinchScalesByDistanceChange()
        {
            // Began only records 100 as the baseline, so the scale stays 0.9, and scrolling is
            // turned off while two fingers are down.
            Pinch(100, TouchPhase.Began);
            Assert.Equal(0.9f, _map.localScale.x, 3);
            Assert.False(_scroll.horizontal || _scroll.vertical);
            // Spreading from 100 to 150 raises the scale from 0.9 to 0.95 and moves the map's x
            // from 100 to 105.
            Pinch(150);
            Assert.Equal(0.95f, _map.localScale.y, 3);
            Assert.Equal(105f, _map.localPosition.x, 2);
            // With no fingers down, the next frame turns scrolling back on.
            Host.SetTouches();
            Host.RunFrame(0.02f);
            Assert.True(_scroll.horizontal && _scroll.vertical);
        }

        [Fact]
        public void PinchClampsScaleTo06And11()
        {
            Pinch(100, TouchPhase.Began);
            // Spreading to 1000 would overshoot, so the scale stops at 1.1, and the map's x stays
            // at 100.
            Pinch(1000);
            Assert.Equal(1.1f, _map.localScale.x, 3);
            Assert.Equal(100f, _map.localPosition.x, 2);
            // A finger that is ending still applies its distance: 0 pulls the scale down to the
            // 0.6 floor.
            Pinch(0, TouchPhase.Ended);
            Assert.Equal(0.6f, _map.localScale.x, 3);
            // Ended drops the baseline: moving without a new Began changes nothing.
            Pinch(500);
            Assert.Equal(0.6f, _map.localScale.x, 3);
        }
    }
}
