/*
 * Exposes the kind of the current application and a settable version string.
 */
using System;

namespace Golf.Bl.Apps.Stores
{
    public interface IAppCurrent
    {
        AppCurrentType Type { get; }

        String Version { get; set; }

    }
}
