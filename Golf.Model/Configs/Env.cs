/*
 * Supplies the current local time through the IEnv interface.
 */
using System;

namespace Golf.Model.Configs
{
    internal class Env : IEnv
    {
        public DateTime Time => DateTime.Now;
    }
}
