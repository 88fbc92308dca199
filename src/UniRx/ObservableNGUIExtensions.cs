/*
 * Binds observable streams to NGUI labels, so each value pushed sets the label's text until the
 * returned disposable is disposed.
 */
using System;
using UnityEngine;
using UniRx.InternalUtil;

namespace UniRx
{
    public static class ObservableNGUIExtensions
    {
        public static IDisposable SubscribeToText(this IObservable<string> source, UILabel label)
        {
            return source.SubscribeWithState(label, (x, t) => t.text = x);
        }

        public static IDisposable SubscribeToText<T>(this IObservable<T> source, UILabel label)
        {
            // Values of any type are shown through ToString, so 42 displays as "42".
            return source.SubscribeWithState(label, (x, t) => t.text = x.ToString());
        }
    }
}
