/*
 * Steps a graphic's alpha on a UniRx timer that fires once at the start and then every
 * intervalTime, for a total number of ticks. The subscription is disposed when the graphic's
 * GameObject is destroyed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace fentedor.Tween
{
    public class FadeInOut
    {
        /// <summary>
        /// Raises alpha: it is first set to 0, then tick i sets it to i/total of the starting
        /// alpha, and completion restores the full value. With total 10 and alpha 0.8 the steps are
        /// 0, 0.08 … 0.72, then 0.8. A starting alpha of 0 is treated as 1.
        /// </summary>
        public void FadeOut(MaskableGraphic graphic, float intervalTime = 0.03f, int total = 10, Action onComplete = null)
        {
            var color = graphic.color;
            var alpha = color.a;
            if (alpha == 0)
            {
                alpha = 1;
            }
            color.a = 0;
            graphic.color = color;

            Observable.Timer(System.TimeSpan.FromSeconds(0), System.TimeSpan.FromSeconds(intervalTime))
                .TakeWhile(count => count < total)
                .DoOnCompleted(() => {
                    color.a = alpha;
                    graphic.color = color;
                    if (null != onComplete)
                    {
                        onComplete();
                    }
                })
                .Subscribe(i => {
                    color.a = (float)i / total * alpha;
                    graphic.color = color;
                })
                .AddTo(graphic.gameObject);
        }

        /// <summary>
        /// Lowers alpha from its current value: tick i sets (total − i)/total of it, and completion
        /// sets it to 0. A starting alpha of 0 stays 0.
        /// </summary>
        public void FadeIn(MaskableGraphic graphic, float intervalTime = 0.03f, int total = 10, Action onComplete = null)
        {
            var color = graphic.color;
            var alpha = color.a;

            Observable.Timer(System.TimeSpan.FromSeconds(0), System.TimeSpan.FromSeconds(intervalTime))
                .TakeWhile(count => count < total)
                .TakeUntilDestroy(graphic.gameObject)
                .DoOnCompleted(() => {
                    color.a = 0;
                    graphic.color = color;
                    if (null != onComplete)
                    {
                        onComplete();
                    }
                })
                .Subscribe(i => {
                    color.a = (float)(total - i) / total * alpha;
                    graphic.color = color;
                })
                .AddTo(graphic.gameObject);
        }
    }
}
