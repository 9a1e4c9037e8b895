/*
 * Disposable contract for a startup component that runs through Processing.
 */
using System;

namespace Agilent.CyvaVik.UI.Shell
{
    internal interface IBootstrapper : IDisposable
    {
        void Processing();
    }
}
