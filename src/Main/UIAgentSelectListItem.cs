/*
 * Fills a list row with the agent's short description and a label made of the agent name plus a
 * fixed suffix, and raises InvokeItem on every pointer click with no enabled check of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Main;
using mg.Event;

namespace Main
{
    public class UIAgentSelectListItem : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] protected Text _descriptionText;
        [SerializeField] protected Text _navigationText;
        public event EventHandler InvokeItem = () => { };

        public void UpdateData(AgentMaster m)
        {
            _descriptionText.text = m.shortDescription;
            _navigationText.text = m.name + "を見る";
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            InvokeItem();
        }
    }
}
