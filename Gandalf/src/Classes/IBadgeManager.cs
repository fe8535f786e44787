/*
 * Keeps badge counts per string key and a total with a change event, plus saving and a separate
 * brand-name total.
 */
using System;

namespace Gandalf.Classes;

public interface IBadgeManager
{
    void SetCount(int count, string key);
    event EventHandler TotalChanged;
    void Save();
    void SyncMyBrandNameTotal();
    int GetTotal();
    int GetTotal(string key);
    int GetMyBrandNameTotal();
}
