/*
 * Runs the migration manager as an execute-once startup rule that always matches, in demo mode and
 * in the entry flow alike.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Migration;

namespace Gandalf.Managers.StartupManager.Rules
{
	public class MigrationRule : IRuleAsync, IExecuteOnce
	{
		private readonly IMigrationManager _migrationManager;

		public MigrationRule(IMigrationManager migrationManager)
		{
			_migrationManager = migrationManager ?? throw new ArgumentNullException(nameof(migrationManager));
		}

		public bool ShowInDemoMode => true;
		public bool ShowInEntryFlow => true;

		public Task<bool> IsMatchAsync () => Task.FromResult(true);

		public Task<bool> ExecuteAsync() 
		{
			// Execute runs synchronously, and the completed task returns true right after it.
			_migrationManager.Execute();
			return Task.FromResult(true);
		}

		public bool IsExecuted { get; set; }
	}
}
