/*
 * Reads WhatsNewData and adds an app Version to what is stored.
 */
using System;

namespace Gandalf
{
    public interface IWhatsNewRepository
    {
        WhatsNewData Get();
        void AddWhatsNewVersion(Version appVersionBuild);
    }
}
