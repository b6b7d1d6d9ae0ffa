/*
 * Draws temporary arrows from a selected tile to each of its input and output tiles, and removes
 * them again. All state is static: the arrow prefab is copied from the inspector field in Start,
 * and the container comes from SetMapContent. Both must happen before GenerateLine runs.
 * GenerateLine builds a new layer holding one stretched, rotated arrow per neighbour, and
 * ResetLine destroys that layer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Manager
{
    public class LineManager : MonoBehaviour
    {
        /// <summary>
        /// Parent for every generated line layer; it stays null until SetMapContent is called.
        /// </summary>
        private static GameObject _mapContent;
        /// <summary>
        /// Holds the layer from the latest GenerateLine call; ResetLine removes only the layer this
        /// field references at that moment.
        /// </summary>
        private static GameObject _lineLayer;
        public GameObject arrow;
        private static GameObject _arrow;

        private void Start()
        {
            _arrow = arrow;
        }

        private void Update()
        {
        }

        public static void SetMapContent(GameObject mapContent)
        {
            _mapContent = mapContent;
        }

        /// <summary>
        /// 生成一条Tile的连线
        /// </summary>
        /// <param name="tile">要生成的目标Tile(当前鼠标选中的)</param>
        /// <param name="inputTiles">当前Tile的InputTiles列表</param>
        /// <param name="outputTiles">当前Tile的OutputTiles列表</param>
        public static void GenerateLine(Tile tile, Tile[] inputTiles, Tile[] outputTiles)
        {
            var tilePosition = tile.transform.position;
            var tilePosition2D = new Vector2(tilePosition.x, tilePosition.y);
            _lineLayer = new GameObject("TmpLineLayer");
            _lineLayer.transform.SetParent(_mapContent.transform);
            // Ignoring layout stops a layout group on the map content from moving the layer.
            // LayoutElement needs a RectTransform, so adding it also gives the object the
            // RectTransform read below.
            _lineLayer.AddComponent<LayoutElement>();
            _lineLayer.GetComponent<LayoutElement>().ignoreLayout = true;
            var lineLayerRect = _lineLayer.GetComponent<RectTransform>();
            lineLayerRect.position = tile.transform.position;
            lineLayerRect.pivot =
                new Vector2(0.0f,
                    0.5f);
            foreach (var t in inputTiles)
            {
                var lineGo = Instantiate(_arrow, parent: _lineLayer.transform).transform;
                var rect = lineGo.GetComponent<RectTransform>();
                var inputPosition = t.transform.position;
                var inputPosition2D = new Vector2(inputPosition.x, inputPosition.y);

                lineGo.SetParent(_lineLayer.transform);
                // Zero local position puts the arrow's pivot on the layer origin, which is the
                // selected tile's position.
                lineGo.localPosition = Vector3.zero;
                // With the pivot on the right edge, the bar's width runs back from the tile toward
                // the input tile once it is rotated.
                rect.pivot = new Vector2(1, 0.5f);
                lineGo.SetAsFirstSibling();
                var distance = Vector2.Distance(tilePosition2D, inputPosition2D);
                rect.sizeDelta = new Vector2(distance, rect.sizeDelta.y);
                // The extra 180 degrees flips the leftward bar to face the input. An input
                // directly left gives atan2 = 180, plus 180 = 360, which is no rotation, so the
                // bar lies to the left of the tile.
                var angle = Math.Atan2((inputPosition2D.y - tilePosition2D.y),
                                (inputPosition2D.x - tilePosition2D.x))
                            * 180 / Math.PI + 180;
                rect.transform.rotation = Quaternion.Euler(0, 0, Convert.ToSingle(angle));
            }

            foreach (var t in outputTiles)
            {
                var lineGo = Instantiate(_arrow, parent: _lineLayer.transform).transform;
                var rect = lineGo.GetComponent<RectTransform>();
                var outputPosition = t.transform.position;
                var outputPosition2D = new Vector2(outputPosition.x, outputPosition.y);

                lineGo.SetParent(_lineLayer.transform);
                lineGo.localPosition = Vector3.zero;
                // With the pivot on the left edge, the bar extends outward from the tile. An
                // output directly right gives atan2 = 0, so there is no rotation.
                rect.pivot = new Vector2(0, 0.5f);
                lineGo.SetAsFirstSibling();
                var distance = Vector2.Distance(tilePosition2D, outputPosition2D);
                rect.sizeDelta = new Vector2(distance, rect.sizeDelta.y);
                var angle = Math.Atan2((outputPosition2D.y - tilePosition2D.y),
                                (outputPosition2D.x - tilePosition2D.x))
                            * 180 / Math.PI;
                rect.transform.rotation = Quaternion.Euler(0, 0, Convert.ToSingle(angle));
            }
        }
        /// <summary>
        /// 重置Tile的连线
        /// </summary>
        public static void ResetLine()
        {
            // Unity's bool check is false for null or already destroyed objects, so this does
            // nothing when no layer exists.
            if (_lineLayer)
                Destroy(_lineLayer);
        }
    }
}
