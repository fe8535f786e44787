using System;
using System.Globalization;
using Persistence;

namespace Gandalf.Managers.StartupManager.Rules;

/// <summary>
/// Cooldown bookkeeping shared by rules: one persisted UTC timestamp per rule type.
/// </summary>
public static class RuleExtensions
{
    private static string CooldownPersistenceStoreKey(this ICooldownRule cooldownRule)
    {
        // Keyed by the full type name, so renaming or moving a rule class resets its cooldown.
        return "startup.rules.cooldown." + cooldownRule.GetType().FullName;
    }

    public static bool IsCoolingDown(this ICooldownRule cooldownRule, IPersistenceManager persistenceManager)
    {
        // Check if the cooldown has been set before to prevent crash
        var storeKey = cooldownRule.CooldownPersistenceStoreKey();
        var cooldown = persistenceManager.GetUserSettingAsString(storeKey);

        if (string.IsNullOrWhiteSpace(cooldown))
        {
            return false;
        }

        // Check if the cooldown period is over. If so then return false because we are no longer cooling down

        var now = DateTime.UtcNow;
        // Written with the invariant culture in SetCooldownExecutionTime; a value stored any other
        // way would fail to parse.
        var previousExecutions = DateTime.Parse(cooldown, CultureInfo.InvariantCulture);

        // Example: CooldownTimeMs 86400000 and last run 23 hours ago gives 82800000 < 86400000,
        // still cooling down.
        return (now - previousExecutions).TotalMilliseconds < cooldownRule.CooldownTimeMs;
    }

    public static void SetCooldownExecutionTime(this ICooldownRule cooldownRule, IPersistenceManager persistenceManager)
    {
        // Save time now
        var storeKey = cooldownRule.CooldownPersistenceStoreKey();
        var now = DateTime.UtcNow.ToString(CultureInfo.InvariantCulture);

        persistenceManager.SetUserSetting(storeKey, now);
    }

    public static void ResetCooldown(this ICooldownRule cooldownRule, IPersistenceManager persistenceManager)
    {
        var storeKey = cooldownRule.CooldownPersistenceStoreKey();
        // Deleting the key makes IsCoolingDown return false on the next check.
        persistenceManager.DeleteUserSetting(storeKey);
    }
}
