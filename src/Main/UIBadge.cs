/*
 * Shows a number, or the word NEW in yellow bold with overflow allowed; those style changes
 * persist, so a later numeric UpdateData still draws yellow bold text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Main
{
    public class UIBadge : MonoBehaviour
    {
        [SerializeField] protected Text _numberText;

        public void UpdateData(int number)
        {
            _numberText.text = string.Empty + number;
        }

        public void UpdateData()
        {
            _numberText.color = Color.yellow;
            _numberText.fontStyle = FontStyle.Bold;
            _numberText.horizontalOverflow = HorizontalWrapMode.Overflow;
            _numberText.text = "NEW";
        }
    }
}
