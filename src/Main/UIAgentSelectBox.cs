/*
 * Builds one list item per agent under the content transform and re-raises each item's click as
 * InvokeItem with that agent and its array index, but only while this component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Main;
using mg.Event;

namespace Main
{
    public class UIAgentSelectBox : MonoBehaviour
    {
        [SerializeField] protected Transform _content;
        [SerializeField] protected GameObject _itemPrefab;

        public event EventHandler<AgentMaster, int> InvokeItem = (a, b) => { };

        public void UpdateData(AgentMaster[] ms)
        {
            // Items are appended and earlier ones are not removed, so calling this twice shows
            // both lists.
            for (int i = 0, count = ms.Length; i < count; i++)
            {
                _InitAndAddItem(ms[i], i);
            }
        }

        protected void _InitAndAddItem(AgentMaster master, int index)
        {
            var item = Instantiate(_itemPrefab, _content)
                .GetComponent<UIAgentSelectListItem>();
            item.UpdateData(master);
            item.InvokeItem += () =>
            {
                if (enabled)
                {
                    InvokeItem(master, index);
                }
            };
        }
    }
}
