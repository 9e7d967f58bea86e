/*
 * Exposes a single time value, Time, for callers to read.
 */
using System;

namespace Golf.Model.Configs
{
    public interface IEnv
    {
        DateTime Time { get; }
    }
} 
