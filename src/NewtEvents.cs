/*
 * Runs server-side hooks for the shopkeeper in the bazaar. Each stage start clears the per-stage
 * kick flag and the visit state. An Artificer unlock event makes him speak, and leaving through a
 * bazaar exit picks a voice-line pool from where that exit leads. A Harmony prefix catches the
 * bounty-hunter equipment when it is aimed at him: it plays effects at the user, swaps the
 * equipment for its consumed form, drops the user to 1 health with no shield and sends him into
 * the kick state instead of the normal effect. NewtTalkState carries four talk-state values from
 * the server to clients.
 */
using System;
using System.Linq;

using BepInEx.Logging;

using EntityStates.NewtMonster;

using HarmonyLib;

using R2API.Networking.Interfaces;

using RoR2;
using RoR2.UI;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NewtsBargain;


internal static class NewtEvents
{
    internal static void Init(Harmony harmony)
    {
        // Subscribed to the server stage-begin event, so both resets happen once per stage, before
        // any exit or tricorn use on that stage can read them.
        Stage.onServerStageBegin += (_) => { KickPatch.kickedThisStage = false;  Trade.ResetVisit(); };

        try {
            // The unlock state type and its static event are found by name through reflection. If
            // either is absent, no handler is attached, and any exception is logged rather than
            // thrown out of Init.
            var unlocking = HarmonyLib.AccessTools.TypeByName("EntityStates.LockedMage.UnlockingMage");
            var ev = unlocking?.GetEvent("onOpened",
                System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (ev != null)
            {
                // The event is static, so the target is null. The line is voiced only when the
                // server is active.
                ev.AddEventHandler(null, (Action<Interactor>)((_) => {
                    if (NetworkServer.active)
                        NewtVoice.Say(NewtVoice.Artificer, 2f);
                }));
            }
        } catch (Exception e) { Plugin.Log.LogError("Artificer hook failed: " + e); }

        SceneExitController.onBeginExit += OnBeginExit;
    }

    internal static bool IsBazaar()
    {
        // Returns false when no scene def is found for the current scene, because a missing def
        // converts to false before its cachedName is read.
        var def = RoR2.SceneCatalog.GetSceneDefForCurrentScene();
        return def && def.cachedName == "bazaar";
    }

    private static bool FalseSonInLobby()
    {
        // Players whose master is missing or has no current body are skipped. The first body named
        // FalseSonBody returns true.
        foreach (var controller in PlayerCharacterMasterController.instances)
        {
            var body = controller && controller.master ? controller.master.GetBody() : null;
            if (body && RoR2.BodyCatalog.GetBodyName(body.bodyIndex) == "FalseSonBody")
                return true;
        }
        return false;
    }

    private static void OnBeginExit(SceneExitController exit)
    {
        try
        {
            // Acts only on the server, in the bazaar, and only until a kick has happened this
            // stage. The parent walk below also skips any exit that sits under an object whose
            // name contains Kick.
            if (!NetworkServer.active || !exit || !IsBazaar() || KickPatch.kickedThisStage) return;
            for (Transform t = exit.transform; t; t = t.parent)
                if (t.name.IndexOf("Kick", StringComparison.OrdinalIgnoreCase) >= 0) return;             // his own goodbye gate

            string gate = exit.gameObject.name.ToLowerInvariant();
            // The default target is the destination scene's cachedName, or an empty string when
            // there is none. An exit that uses the run's next stage takes that scene's name
            // instead.
            string target = exit.destinationScene ? exit.destinationScene.cachedName : "";
            if (exit.useRunNextStageScene && Run.instance && Run.instance.nextStageScene)
                target = Run.instance.nextStageScene.cachedName;

            // Keywords in the gate name win over the target. For example, a gate named
            // PortalGoldshores resolves to goldshores whatever its target is. A gate with no
            // keyword whose target is moon2 keeps moon2 and gets the Commencement pool.
            string dest =
                gate.Contains("goldshores")                       || target == "goldshores" ? "goldshores" :
                gate.Contains("arena")                            || target == "arena"      ? "arena"      :
                gate.Contains("voidstage") ||
                target == "voidstage" || gate.Contains("deepvoid")                          ? "voidstage"  :
                gate.Contains("trial") || gate.Contains("hallow") || gate.Contains("gong")  ? "hallowed"   :
                target;

            // Any name not listed falls to Farewell, including the empty string left when no
            // destination was found.
            Line[] pool = dest switch
            {
                "hallowed"      => NewtVoice.Hallowed,
                "goldshores"    => NewtVoice.Gilded,
                "arena"         => NewtVoice.VoidFields,
                "voidstage"     => NewtVoice.VoidLocus,
                "lemuriantemple"=> NewtVoice.Altar,
                "habitat"       => NewtVoice.Colony,
                "habitatfall"   => NewtVoice.Dieback,
                "meridian"      => FalseSonInLobby() ? NewtVoice.MeridianParadox : NewtVoice.Meridian,
                "moon" or
                "moon2"         => NewtVoice.Commencement,
                _               => NewtVoice.Farewell,
            };
            if (pool != null) NewtVoice.Say(pool, 0f);
        }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }
}

[HarmonyPatch(typeof(EquipmentSlot), "FireBossHunter")]
internal static class TricornPatch
{
    /// <summary>
    /// Returning false skips FireBossHunter, and setting __result to true reports the equipment as
    /// fired. Off the server, outside the bazaar, when no shopkeeper is aimed at, or after any
    /// exception, it returns true and the normal behaviour runs.
    /// </summary>
    private static bool Prefix(EquipmentSlot __instance, ref bool __result)
    {
        try
        {
            if (!NetworkServer.active || !__instance || !NewtEvents.IsBazaar()) return true;

            var newt = TricornAim.AimedNewt(__instance);
            if (!newt) return true;

            NewtVoice.Say(NewtVoice.TricornLaugh, 0.3f);
            // Backfire runs before Spend, while the slot still holds the BossHunter equipment
            // whose displays it looks up. Spend also reads the current equipment index for its
            // notification before swapping it.
            Backfire(__instance.characterBody, newt);
            Spend(__instance);
            var hp = __instance.characterBody ? __instance.characterBody.healthComponent : null;
            // A living user is left at 1 health with no shield rather than killed.
            if (hp && hp.alive) { hp.Networkshield = 0f; hp.Networkhealth = 1f; }

            var sm = EntityStateMachine.FindByCustomName(newt, "Body");
            // quietOnce is set just before the kick is queued. If he is already in KickFromShop,
            // nothing is queued, so a repeat use does not restart the kick.
            if (sm && !(sm.state is KickFromShop)) { KickPatch.quietOnce = true; sm.SetNextState(new KickFromShop()); }
            __result = true;
            return false;
        }
        catch (Exception e) { Plugin.Log.LogError(e); return true; }
    }

    private static GameObject killFx, hatFx, gunFx;
    /// <summary>
    /// Loads the prefab on first use, blocking until it completes, and caches it. If a load yields
    /// nothing, the cache stays empty and the next call tries again.
    /// </summary>
    private static GameObject Fx(ref GameObject cache, string key)
    {
        if (!cache) cache = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
        return cache;
    }

    private static void Backfire(CharacterBody body, GameObject newt)
    {
        try
        {
            if (!body) return;
            var from = body.corePosition;
            var inFront = newt ? newt.transform.position : from + body.transform.forward;
            var kill = Fx(ref killFx, "RoR2/DLC1/BossHunter/BossHunterKillEffect.prefab");
            // The rotation looks from the shopkeeper toward the user. When the shopkeeper is
            // missing, the point falls back to one unit in front of the user.
            if (kill) EffectManager.SpawnEffect(kill, new EffectData { origin = from, rotation = Util.QuaternionSafeLookRotation(from - inFront, Vector3.up) }, true);

            var model = body.modelLocator && body.modelLocator.modelTransform
                ? body.modelLocator.modelTransform.GetComponent<CharacterModel>() : null;
            if (!model) return;
            var hat = Fx(ref hatFx, "RoR2/DLC1/BossHunter/BossHunterHatEffect.prefab");
            var gun = Fx(ref gunFx, "RoR2/DLC1/BossHunter/BossHunterGunEffect.prefab");
            // Each BossHunter display on the user's model gets an effect at its own position and
            // scale. Tricorn displays get the hat effect at their rotation, and every other
            // display gets the gun effect turned toward the user's core.
            foreach (var disp in model.GetEquipmentDisplayObjects(RoR2.DLC1Content.Equipment.BossHunter.equipmentIndex))
            {
                if (!disp) continue;
                var t = disp.transform;
                if (disp.name.Contains("DisplayTricorn"))
                {
                    if (hat) EffectManager.SpawnEffect(hat, new EffectData { origin = t.position, rotation = t.rotation, scale = t.localScale.x }, true);
                }
                else if (gun) EffectManager.SpawnEffect(gun, new EffectData { origin = t.position, rotation = Util.QuaternionSafeLookRotation(from - t.position, Vector3.up), scale = t.localScale.x }, true);
            }
        }
        catch (Exception e) { Plugin.Log.LogError(e); }
    }

    private static void Spend(EquipmentSlot slot)
    {
        // Swaps the slot's equipment for BossHunterConsumed. The notification is sent first so it
        // still reads the old index, and any failure in it is ignored.
        var body = slot.characterBody;
        if (!body || !body.inventory) return;
        var consumed = RoR2.DLC1Content.Equipment.BossHunterConsumed.equipmentIndex;
        try
        {
            CharacterMasterNotificationQueue.SendTransformNotification(
                body.master, body.inventory.currentEquipmentIndex, consumed,
                CharacterMasterNotificationQueue.TransformationType.Default);
        }
        catch { }
        var resultType = typeof(EquipmentSlot).GetNestedType("FireEquipmentResult",
            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        var setResult = HarmonyLib.AccessTools.Method(typeof(EquipmentSlot), "SetFireEquipmentResult");
        if (resultType != null && setResult != null)
        {
            // Builds a FireEquipmentResult by reflection with the consumed index as its transform
            // target and passes it to SetFireEquipmentResult. If the type or method is not found,
            // the inventory's equipment is set directly instead.
            var result = Activator.CreateInstance(resultType);
            var f = HarmonyLib.AccessTools.Field(resultType, "equipmentIndexToTransformInto");
            if (f != null) f.SetValue(result, consumed);
            setResult.Invoke(slot, new[] { result });
        }
        else body.inventory.SetEquipmentIndex(consumed);
        var invalidate = HarmonyLib.AccessTools.Method(typeof(EquipmentSlot), "InvalidateCurrentTarget");
        if (invalidate != null) invalidate.Invoke(slot, null);
    }
}


/// <summary>
/// Serialize and Deserialize must keep the same field order: key, intro, chat, first. The empty
/// constructor lets an instance exist before Deserialize fills it.
/// </summary>
public class NewtTalkState : INetMessage, ISerializableObject
{
    private uint key;
    private bool intro, chat, first;
    public NewtTalkState() { }
    public NewtTalkState(uint key, bool intro, bool chat, bool first)
        => (this.key, this.intro, this.chat, this.first) = (key, intro, chat, first);
    public void Serialize(NetworkWriter writer) { writer.Write(key); writer.Write(intro); writer.Write(chat); writer.Write(first); }
    public void Deserialize(NetworkReader reader) { key = reader.ReadUInt32(); intro = reader.ReadBoolean(); chat = reader.ReadBoolean(); first = reader.ReadBoolean(); }
    public void OnReceived()
    {
        // Applied only where no server is active, so the host does not apply the message to
        // itself.
        if (!NetworkServer.active) Talk.ClientState(key, intro, chat, first);
    }
}
