/*
 * Contract with one method, ResetAndInit, which takes no arguments and returns nothing.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Managers;
using CyveZo.App.Model.Managers;

namespace Gandalf.Services
{
    public interface IStartupService
    {
        void ResetAndInit();
    }
}
