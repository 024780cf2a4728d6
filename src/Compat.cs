/*
 * Provides the visual and aiming tweaks around Newt: per-frame components that move TextMeshPro
 * glyph vertices after layout, Harmony patches on chat and equipment targeting, and lookup
 * helpers. The text effects share one pattern: force a mesh update, add a small sine and cosine
 * offset to each visible glyph's four vertices, then push only the vertex data back. The targeting
 * patch uses InCone, WeakPoint and Finger to find Newt inside the aim cone and choose what the
 * target and reticle sit on, caching that choice per body. StompLightning puts the game's lightning
 * strike at Newt's feet when his purify stomp lands.
 */
using System.Collections;
using System.Collections.Generic;
using BepInEx;
using HarmonyLib;
using UnityEngine;
using UnityEngine.Networking;
using R2API;
using R2API.Networking;
using System;
using RoR2;
using RoR2.UI;
using System.Reflection;
using System.Text.RegularExpressions;
using R2API.Networking.Interfaces;
using TMPro;
using UnityEngine.AddressableAssets;

namespace NewtsBargain {
    // Shakes a title's letters and keeps the two side icons beside it, jittering too.
    public class TitleShake : MonoBehaviour {
        internal TMPro.TMP_Text text;
        /// <summary>
        /// Either icon may be null or destroyed; it is then skipped and only the letters shake.
        /// </summary>
        internal RectTransform left;
        internal RectTransform right;

        /// <summary>
        /// Any exception is swallowed, leaving that frame's text as it was.
        /// </summary>
        void LateUpdate() {
            try {
                if (!text || !text.isActiveAndEnabled) {
                    return;
                }
                // Forcing layout refreshes textInfo and resets vertices to rest positions each
                // frame, so the nudges below don't pile up from frame to frame.
                text.ForceMeshUpdate();
                float t = Time.unscaledTime;
                // Icons are 95% of the font size; e.g. 40-point text gives 38-unit icons placed
                // 28.5 units beyond each side of the text bounds and jittering by about 1.14
                // units.
                float size = text.fontSize * 0.95f;

                // Where the glyphs' middles are
                TMPro.TMP_TextInfo info = text.textInfo;
                float mean = 0f;
                int visible = 0;
                // This pass only measures; the vertices are changed in the second loop.
                for (int i = 0; i < info.characterCount; i++) {
                    TMPro.TMP_CharacterInfo c = info.characterInfo[i];
                    if (c.isVisible && char.IsLetter(c.character)) {
                        // Each letter adds baseline + 0.36 × (ascender − baseline), a point a
                        // little over a third of the way up; only letters count, so spaces and
                        // punctuation don't pull the centre.
                        mean += (c.baseLine + c.ascender * 0.72f + c.baseLine * 0.28f) * 0.5f;
                        visible++;
                    }
                }
                Vector2 textCenter = text.rectTransform.rect.center;
                // With no visible letters the vertical centre falls back to the text bounds'
                // centre.
                float letterMiddle = visible > 0 ? mean / visible : text.textBounds.center.y;
                // Expressed relative to the rect's centre, so the icons' anchored positions are
                // offsets from that centre.
                Vector2 center = new Vector2(text.textBounds.center.x, letterMiddle) - textCenter;
                float reach = text.textBounds.extents.x + size * 0.75f;
                if (left) {
                    left.sizeDelta        = new Vector2(size, size);
                    // The left and right icons use different frequencies and phases (39 and 43
                    // against 41 and 37), so they never jitter in step.
                    left.anchoredPosition = center + new Vector2(-reach, 0f)
                                            + new Vector2(Mathf.Sin(t * 39f), Mathf.Cos(t * 43f)) * (size * 0.03f);
                }
                if (right) {
                    right.sizeDelta = new Vector2(size, size);
                    right.anchoredPosition = center + new Vector2(reach, 0f)
                                             + new Vector2(Mathf.Sin(t * 41f + 1f), Mathf.Cos(t * 37f + 2f)) * (size * 0.03f);
                }

                // The forced update above left the vertices at rest, so the nudges start from
                // there.
                bool moved = false;
                for (int i = 0; i < info.characterCount; i++) {
                    TMPro.TMP_CharacterInfo c = info.characterInfo[i];
                    if (!c.isVisible) {
                        continue;
                    }
                    Vector3[] verts = info.meshInfo[c.materialReferenceIndex].vertices;
                    // Phase depends on the glyph index, so letters move independently; amplitude
                    // is 3.5% of point size, e.g. 0.7 units at 20 points.
                    Vector3 nudge = new Vector3(Mathf.Sin(t * 37f + i * 1.7f), Mathf.Cos(t * 41f + i * 2.3f), 0f)
                                    * (c.pointSize * 0.035f);
                    // A glyph is a quad of four vertices starting at vertexIndex; moving all four
                    // shifts it without distorting it.
                    for (int r = 0; r < 4; r++) {
                        verts[c.vertexIndex + r] += nudge;
                    }
                    moved = true;
                }
                if (moved) {
                    // Pushes only vertex positions, leaving the rest of the layout as the forced
                    // update built it.
                    text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
                }
            } catch {
            }
        }
    }

    // Strikes lightning once at Newt's feet when his stomp lands, then removes itself.
    public class StompLightning : MonoBehaviour {
        internal Animator anim;
        static GameObject strike;
        float age;

        void Update() {
            age += Time.deltaTime;
            int layer = anim ? anim.GetLayerIndex("Body") : -1;
            if (layer < 0 || age > 3f) {
                Destroy(this);
                return;
            }
            AnimatorStateInfo state = anim.GetCurrentAnimatorStateInfo(layer);
            if (!state.IsName("Stomp") || state.normalizedTime < 0.45f) {
                return;
            }
            if (!strike) {
                strike = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lightning/LightningStrikeImpact.prefab").WaitForCompletion();
            }
            if (strike) {
                EffectManager.SpawnEffect(strike, new EffectData { origin = transform.position }, false);
            }
            Destroy(this);
        }
    }

    internal static class ChefCompat {
        internal static bool ChefHere() {
            // True while a networked object whose name starts with "MealPrep" is present.
            try {
                // Scans every network identity on each call, so the cost grows with the scene; the
                // prefix match ignores case.
                foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>()) {
                    if (identity && identity.gameObject.name.StartsWith("MealPrep", StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                }
            } catch (Exception e) {
                Plugin.Log.LogError(e);
            }
            return false;
        }
    }

    // With wavy text off, Newt's chat lines lose their voffset tags.
    [HarmonyPatch]
    internal static class WaveStripPatch {
        /// <summary>
        /// Targets every public static Chat.AddMessage overload taking one string, so __0 in the
        /// prefix is always that message.
        /// </summary>
        static IEnumerable<MethodBase> TargetMethods() {
            MethodInfo[] all = typeof(Chat).GetMethods(BindingFlags.Public | BindingFlags.Static);
            foreach (MethodInfo m in all) {
                if (m.Name == nameof(Chat.AddMessage) && m.GetParameters().Length == 1 &&
                    m.GetParameters()[0].ParameterType == typeof(string)) {
                    yield return m;
                }
            }
        }

        /// <summary>
        /// Matches both opening tags with any attributes and closing tags, e.g. &lt;voffset=...&gt;
        /// and &lt;/voffset&gt;.
        /// </summary>
        static readonly Regex voffset = new(@"</?voffset[^>]*>");

        static void Prefix(ref string __0) {
            // Only lines containing ">Newt:" are changed, so other chat keeps its tags.
            if (!Plugin.WavyText.Value && __0 != null && __0.IndexOf(">Newt:", StringComparison.Ordinal) >= 0) {
                __0 = voffset.Replace(__0, "");
            }
        }
    }

    // Keeps the tooltip provider enabled and its content current.
    public class BarterTooltipKeeper : MonoBehaviour {
        internal TooltipProvider tip;
        internal TooltipContent content;

        /// <summary>
        /// Runs after other updates each frame, so if something disables the provider or changes
        /// its body text it is put back before the frame is drawn.
        /// </summary>
        void LateUpdate() {
            if (!tip) {
                return;
            }
            if (!tip.enabled) {
                tip.enabled = true;
            }
            // Only the body text is compared; other changes to the content are reapplied only when
            // the body text also differs.
            if (tip.overrideBodyText != content.overrideBodyText) {
                tip.SetContent(content);
            }
        }
    }

    // Text inside "newtvoid" links judders in the chat box.
    internal class VoidRipple : MonoBehaviour {
        internal TMP_Text text;

        void LateUpdate() {
            try {
                // Returns early when the raw text has no newtvoid link, so ordinary chat frames
                // skip the forced mesh rebuild.
                if (!Plugin.WavyText.Value || !text || !text.isActiveAndEnabled ||
                    text.text == null ||
                    text.text.IndexOf("newtvoid", StringComparison.Ordinal) < 0) {
                    return;
                }
                // The forced update resets vertices each frame, so the offsets below don't
                // accumulate.
                text.ForceMeshUpdate();
                TMP_TextInfo info = text.textInfo;
                bool moved = false;
                float now = Time.unscaledTime;
                for (int i = 0; i < info.linkCount; i++) {
                    TMP_LinkInfo link = info.linkInfo[i];
                    if (link.GetLinkID() != "newtvoid") {
                        continue;
                    }
                    // Walks only the link's characters, also bounded by characterCount in case the
                    // link runs past the laid-out text.
                    for (int c = link.linkTextfirstCharacterIndex; c < link.linkTextfirstCharacterIndex + link
                                                 .linkTextLength &&
                                                 c < info.characterCount; c++) {
                        TMP_CharacterInfo ch = info.characterInfo[c];
                        if (!ch.isVisible) {
                            continue;
                        }
                        Vector3[] verts = info.meshInfo[ch.materialReferenceIndex].vertices;
                        // Same wobble as the title shake: 3.5% of point size, with phase taken
                        // from the character index so neighbours move apart.
                        float amp = ch.pointSize * 0.035f;
                        Vector3 nudge = new Vector3(Mathf.Sin(now * 37f + c * 1.7f), Mathf.Cos(now * 41f + c *
                            2.3f), 0f) * amp;
                        for (int r = 0; r < 4; r++) {
                            verts[ch.vertexIndex + r] += nudge;
                        }
                        moved = true;
                    }
                }
                if (moved) {
                    text.UpdateVertexData(TMP_VertexDataUpdateFlags.Vertices);
                }
            } catch {
            }
        }
    }
    [HarmonyPatch(typeof(ChatBox), "Start")]
    internal static class VoidRipplePatch {
        /// <summary>
        /// After each chat box starts, attaches one VoidRipple to the text component of its private
        /// messagesText input field; the GetComponent check stops a second one being added to the
        /// same object.
        /// </summary>
        static void Postfix(ChatBox __instance) {
            try {
                TMP_InputField field = Traverse.Create(__instance).Field("messagesText").GetValue<TMP_InputField>();
                TMP_Text display = field ? field.textComponent : null;
                if (display && !display.GetComponent<VoidRipple>()) {
                    display.gameObject.AddComponent<VoidRipple>().text = display;
                }
            } catch (Exception e) {
                Plugin.Log.LogError(e);
            }
        }
    }

    // The Tricorn aim
    [HarmonyPatch(typeof(EquipmentSlot), "UpdateTargets")]
    internal static class TricornAim {
        /// <summary>
        /// Private fields read by reflection; the currentTarget value is later built from the
        /// field's own type, so no private type is named here.
        /// </summary>
        static readonly FieldInfo currentTarget = AccessTools.Field(typeof(EquipmentSlot), "currentTarget");
        static readonly FieldInfo indicator = AccessTools.Field(typeof(EquipmentSlot), "targetIndicator");

        /// <summary>
        /// Returns true to let the normal target update run, except when the equipment is
        /// BossHunter, the stage is the Bazaar and Newt is in the aim cone; it then sets the target
        /// and reticle itself and returns false.
        /// </summary>
        static bool Prefix(EquipmentSlot __instance, EquipmentIndex __0) {
            try {
                if (!__instance || __0 != DLC1Content.Equipment.BossHunter.equipmentIndex || !NewtEvents.IsBazaar()) {
                    return true;
                }
                CharacterBody newt = InCone(__instance);
                if (!newt) {
                    return true;
                }
                // Target preference: his weak point, then the main hurtbox, then the first hurtbox
                // in his group.
                HurtBox hurt = WeakPoint(newt) ?? newt.mainHurtBox;
                if (!hurt && newt.hurtBoxGroup && newt.hurtBoxGroup.hurtBoxes != null && newt.hurtBoxGroup
                        .hurtBoxes.Length > 0) {
                    hurt = newt.hurtBoxGroup.hurtBoxes[0];
                }
                if (hurt) {
                    // Builds a new value of the field's type from the hurtbox, which needs that
                    // type to have a constructor taking one.
                    currentTarget.SetValue(__instance, Activator.CreateInstance(currentTarget.FieldType, new object[] { hurt }));
                }

                // The reticle is set only when both the indicator and the prefab exist, and each
                // of its fields is written only when it differs from the wanted value.
                Indicator box = indicator != null ? indicator.GetValue(__instance) as Indicator : null;
                GameObject prefab = IndicatorPrefab();
                if (box != null && prefab) {
                    Transform stand = Finger(newt);
                    if (box.visualizerPrefab != prefab) {
                        box.visualizerPrefab = prefab;
                    }
                    if (box.targetTransform != stand) {
                        box.targetTransform = stand;
                    }
                    if (!box.active) {
                        box.active = true;
                    }
                }

                return false; // skip the vanilla target update
            } catch (Exception e) {
                Plugin.Log.LogError(e);
                // On any error the normal target update runs instead.
                return true;
            }
        }

        /// <summary>
        /// Cached reticle prefab; prefabTried makes the lookup run once, so a failed lookup leaves
        /// it null from then on without retrying.
        /// </summary>
        static GameObject prefab;
        static bool prefabTried;

        static GameObject IndicatorPrefab() {
            if (prefab || prefabTried) {
                return prefab;
            }
            prefabTried = true;
            // Legacy resources first, then Addressables.
            try {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies()) {
                    // Searches every loaded assembly for the resources type under both names and
                    // calls its one-argument generic Load with GameObject.
                    Type legacy = asm.GetType("LegacyResourcesAPI") ?? asm.GetType("RoR2.LegacyResourcesAPI");
                    if (legacy == null) {
                        continue;
                    }
                    foreach (MethodInfo m in legacy.GetMethods(BindingFlags.Public | BindingFlags.Static)) {
                        if (m.Name == "Load" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1) {
                            prefab = m.MakeGenericMethod(typeof(GameObject))
                                .Invoke(null, new object[] { "Prefabs/BossHunterIndicator" }) as GameObject;
                            break;
                        }
                    }
                    if (prefab) {
                        break;
                    }
                }
            } catch (Exception e) {
                Plugin.Log.LogWarning("Tricorn reticle (legacy): " + e.Message);
            }

            if (!prefab) {
                try {
                    // WaitForCompletion blocks until the asset is loaded; prefabTried limits this
                    // to a single call.
                    prefab = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/BossHunter/BossHunterIndicator.prefab")
                        .WaitForCompletion();
                } catch (Exception e) {
                    Plugin.Log.LogWarning("Tricorn reticle (addressables): " + e.Message);
                }
            }

            return prefab;
        }

        /// <summary>
        /// Returns the first hurtbox flagged as a sniper target, searching the body's group or else
        /// the group on its model; null when there is none.
        /// </summary>
        internal static HurtBox WeakPoint(CharacterBody newt) {
            HurtBoxGroup group = newt.hurtBoxGroup;
            if (!group && newt.modelLocator && newt.modelLocator.modelTransform) {
                group = newt.modelLocator.modelTransform.GetComponent<HurtBoxGroup>();
            }
            if (group && group.hurtBoxes != null) {
                foreach (HurtBox box in group.hurtBoxes) {
                    if (box && box.isSniperTarget) {
                        return box;
                    }
                }
            }

            return null;
        }

        // Where the indicator points: his weak point, else a finger or hand bone, else his main hurtbox.
        static readonly Dictionary<CharacterBody, Transform> fingers = new();

        /// <summary>
        /// Results are cached per body; a cached transform that has since been destroyed fails the
        /// check and is looked up again.
        /// </summary>
        static Transform Finger(CharacterBody newt) {
            if (fingers.TryGetValue(newt, out Transform standin) && standin) {
                return standin;
            }

            HurtBox weak = WeakPoint(newt);
            standin = weak ? weak.transform : null;
            Transform model = newt.modelLocator ? newt.modelLocator.modelTransform : null;
            if (model && !standin) {
                // Names are tried in this order, and each name scans the whole model hierarchy,
                // inactive children included.
                string[] names = { "finger2.3.r_end", "finger1.3.r_end", "finger2.3.r", "hand.r" };
                foreach (string name in names) {
                    foreach (Transform t in model.GetComponentsInChildren<Transform>(true)) {
                        if (t.name == name) {
                            standin = t;
                            break;
                        }
                    }

                    if (standin) {
                        break;
                    }
                }
            }

            if (!standin) {
                // Last fallback is the main hurtbox, or else the body's own transform, so the
                // result is never null.
                standin = newt.mainHurtBox ? newt.mainHurtBox.transform : newt.transform;
            }

            fingers[newt] = standin;
            return standin;
        }

        static HurtBox CurrentHurtBox(EquipmentSlot slot) {
            try {
                // Reads the hurtBox field inside the private currentTarget value; any reflection
                // error yields null.
                return Traverse.Create(slot).Field("currentTarget").Field("hurtBox").GetValue<HurtBox>();
            } catch {
                return null;
            }
        }

        static CharacterBody InCone(EquipmentSlot slot) {
            CharacterBody user = slot.characterBody;
            // Without an input bank there is no aim ray, so no Newt is found.
            if (!user || !user.inputBank) {
                return null;
            }

            Ray ray = user.inputBank.GetAimRay();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList) {
                if (!body || !IsNewt(body)) {
                    continue;
                }
                Vector3 toMiddle = body.corePosition - ray.origin;
                Vector3 toStand = Finger(body).position - ray.origin;
                // Uses the smaller of the angles to his core and to the pointed-at transform, so
                // aiming at either counts; e.g. 20° to the core and 12° to the hand passes the 15°
                // test if his core is under 250 units away.
                float angle = Mathf.Min(Vector3.Angle(ray.direction, toMiddle), Vector3.Angle(ray.direction, toStand));
                if (toMiddle.magnitude < 250f && angle < 15f) {
                    // Returns the first Newt in the body list that passes, not the nearest.
                    return body;
                }
            }

            return null;
        }

        /// <summary>
        /// Prefers the hurtbox already targeted when it belongs to Newt, otherwise falls back to
        /// the cone test.
        /// </summary>
        internal static GameObject AimedNewt(EquipmentSlot slot) {
            HurtBox box = CurrentHurtBox(slot);
            if (box && box.healthComponent && box.healthComponent.body && IsNewt(box.healthComponent.body)) {
                return box.healthComponent.gameObject;
            }
            CharacterBody inCone = InCone(slot);
            return inCone ? inCone.gameObject : null;
        }

        // Newt's body is named ShopkeeperBody.
        static bool IsNewt(CharacterBody b) {
            // Ordinal prefix match, so suffixes such as "(Clone)" on instantiated objects still
            // match.
            return b.name.StartsWith("ShopkeeperBody", StringComparison.Ordinal);
        }
    }
}
