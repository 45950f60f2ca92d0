/*
 * Adds a header with a fixed title in Awake and raises InvokeClose whenever the footer button is
 * clicked, with no enabled check, so the owner decides how to close it.
 */
using UnityEngine;
using UnityEngine.UI;
using Main.DataSource;
using mg.Event;

namespace Main
{
    public class UICouponInfoBox : MonoBehaviour
    {
        [SerializeField] protected Button _footerButton;
        [SerializeField] protected UIHeader _headerPrefab;

        public event EventHandler InvokeClose = () => { };

        // Lifecycle

        void Awake()
        {
            Instantiate(_headerPrefab, this.transform)
                .Title("クーポン利用方法");

            _footerButton.onClick.AddListener(() =>
            {
				InvokeClose();
            });
        }
    }
}
