/*
 * Removes the LunarPortalOnUse pickup from every List<PickupIndex> field on the run, including
 * private ones, found by reflection, when OnlyFromNewt is on. The lists are left alone when
 * Everywhere is on and the equipment is available in the run.
 */
using System.Collections.Generic;
using System.Reflection;

using RoR2;

using UnityEngine;

namespace NewtsBargain;

internal static class ElegyLists
{
    internal static void Strip(Run run)
    {
        if (!run || !Plugin.OnlyFromNewt.Value) return;
        var equip = EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
        if (equip == EquipmentIndex.None || (Plugin.Everywhere.Value && run.IsEquipmentAvailable(equip))) return;
        var pickup = PickupCatalog.FindPickupIndex(equip);
        foreach (var f in typeof(Run).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
        {
            if (f.FieldType != typeof(List<PickupIndex>)) continue;
            if (f.GetValue(run) is List<PickupIndex> list)
                list.RemoveAll(p => p == pickup);
        }
    }
}
