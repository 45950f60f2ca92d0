/*
 * Sets the talk-view tips tutorial flag on the shared options to 1 and saves the options at once,
 * without returning an observable.
 */
using UniRx;
using UnityEngine;
using Main.DataSource;

namespace Main
{
    public class ApplyTutorialtalkTips
    {
        public void Execute()
        {
            OptionsModel model = App.instance.option;
            model.tutorialOptions.talkViewTips = 1;
            new OptionsStore().Save(model);
        }
    }
}
