using System;
using System.Collections.Generic;
using BrisaVo.SDK.Models;


// ReSharper disable NotResolvedInText
namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Универсальное хранилище сессии для любых устройств, где данные записываются подобным образом:
    /// все фреймы - обработанные и, если надо, сырые.
    /// </summary>
    /// <remarks>
    /// Класс обеспечивает:
    /// - IOC инверсию управления обработкой пикселей фрейма не в источнике данных;
    /// - уменьшение кода, путем передачи источником данных управления фреймами в хранилище.
    /// </remarks>
    internal class UniversalSessionStore : ISessionStore
    {
        /// <summary>
        /// Cleared by AcceptStore; calling AcceptFrames afterwards then throws.
        /// </summary>
        private Action<IDataFrame> _acceptAction;

        public ISessionData Data { get; private set; }
        public ISessionData DataRaw { get; private set; }


        public UniversalSessionStore(Action<IDataFrame> acceptAction,
            ISessionData data, ISessionData dataRaw = null)
        {
            _acceptAction = acceptAction;
            DataRaw = dataRaw;
            Data = data;
        }


        /// <summary>
        /// Takes data only; the other store's accept action is not taken over, so this store stops
        /// accepting frames.
        /// </summary>
        public void AcceptStore(ISessionStore store)
        {
            Data = store.Data;
            DataRaw = store.DataRaw;
            _acceptAction = null;
        }


        /// <summary>
        /// Each frame goes to the action set by the factory, which decides where it is stored.
        /// </summary>
        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            foreach (IDataFrame frame in frames)            
                _acceptAction(frame);
        }
    }
}
