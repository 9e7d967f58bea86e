/*
 * Reports progress values of type T through an event, bounded by StartValue and EndValue.
 */
using System;

namespace Golf.Bl.Tools
{
    public interface IProgressNotifier<T>
    {
        event Action<T> ProgressChangeNotification;

        T StartValue { get; }
        T EndValue { get; }
    }
}
