/*
 * Contract for a migration step that decides applicability from old and new versions, then
 * executes.
 */
using System;

namespace Gandalf.Migration
{
    public interface IMigrationTask
    {
        bool IsApplicable(Version oldVersion,Version newVersion);

        void Execute();
    }
}
