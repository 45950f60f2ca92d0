/*
 * In Start, creates one canvas under this object with sorting order 0 and places the title
 * background prefab inside its container.
 */
using UnityEngine;

//
// タイトル背景ビューの制御
//
namespace Main
{
    public class TitleBackgroundView : MonoBehaviour
    {
        //--------------------------------------------------------------
        // inspector
        //--------------------------------------------------------------
        [SerializeField]
        protected UICanvas _canvasPrefab;
        [SerializeField]
        protected GameObject _titleBackgroundPrefab;

        //--------------------------------------------------------------
        // messages, lifecycle
        //--------------------------------------------------------------
        private void Start()
        {
            UICanvas canvas = Instantiate(_canvasPrefab, transform);
            // The order is set before the background is added.
            canvas.sortingOrder = 0;
            Instantiate(_titleBackgroundPrefab, canvas.container);
        }
    }
}
