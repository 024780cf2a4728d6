/*
 * Builds a barter menu out of the game's command cube picker and fills it with Newt's trades. Once
 * the game has loaded, Init clones the cube, strips everything visible or clickable, silences its
 * built-in handlers and swaps in a blue copy of its panel. Open builds the option list from the
 * player's inventory on the server, spawns the picker and routes the chosen pickup back through a
 * Choice to Do, which re-checks and runs the trade. Panel patches call BeforeSetup, PaintPanel and
 * Button so each button shows a recipe tooltip built by Recipe. If setup fails, pickerPrefab stays
 * null and Open runs the next deal directly through Trade.RunNextDeal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HarmonyLib;
using R2API;
using RoR2;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace NewtsBargain
{
    // The command cube's own panel and picker, repainted and handed Newt's trades.
    internal static class TradeMenu
    {
        /// <summary>
        /// Set as the picker's context string, so the interaction prompt on the spawned picker
        /// reads as a barter.
        /// </summary>
        internal const string Context = "Barter";
        /// <summary>
        /// Language token for the panel heading; Init registers its text and ShakeTitle finds the
        /// heading by comparing against it.
        /// </summary>
        internal const string TitleToken = "NEWTSBARGAIN_TRADE_TITLE";

        // The command cube stripped of its model, built once when the game has loaded.
        private static GameObject pickerPrefab;
        /// <summary>
        /// Light end of the recolor ramp; Recolor maps the brightest panel images here and
        /// PaintPanel applies it to the panel's colored images.
        /// </summary>
        private static readonly Color Blue = new Color32(0xAF, 0xC8, 0xFF, 0xFF);
        // A deeper blue for the panel's dark images.
        private static readonly Color DeepBlue = new Color32(0x4C, 0x70, 0xB0, 0xFF);
        private const string PearlYellow = "#FFEB04";
        private const string PaleBlue = "#C9DAFF";
        private const string VoidPurple = "#ED7FCD";

        /// <summary>
        /// Must run before the game finishes loading, because the picker prefab is built in the
        /// onLoad callback registered here.
        /// </summary>
        internal static void Init()
        {
            Unlock.Tokens[TitleToken] = "<color=#6F8FC4>·</color> <color=#A6E3FF>Barter with Newt</color> <color=#6F8FC4>·</color>";
            // The per-visit set is emptied at every server stage start and at every run start, so
            // nothing carries over between stages or runs.
            Stage.onServerStageBegin += _ => openedThisVisit.Clear();
            Run.onRunStartGlobal += _ => openedThisVisit.Clear();

            RoR2Application.onLoad += () =>
            {
                try
                {
                    // WaitForCompletion blocks until the prefab is loaded, so the clone below
                    // works on a loaded asset.
                    GameObject cube = Addressables.LoadAssetAsync<GameObject>(
                        "RoR2/Base/Command/CommandCube.prefab").WaitForCompletion();
                    if (!cube)
                    {
                        Plugin.Log.LogWarning("Command cube not found; Newt's trade menu is off.");
                        return;
                    }
                    pickerPrefab = PrefabAPI.InstantiateClone(cube, "NewtTradePicker");

                    // Every renderer, collider, light, particle system, highlight and ping
                    // provider is removed, including those on inactive children, leaving only the
                    // picker logic with nothing to see, hit or ping.
                    foreach (Renderer r in pickerPrefab.GetComponentsInChildren<Renderer>(true))
                        UnityEngine.Object.DestroyImmediate(r);
                    foreach (Collider c in pickerPrefab.GetComponentsInChildren<Collider>(true))
                        UnityEngine.Object.DestroyImmediate(c);
                    foreach (Light l in pickerPrefab.GetComponentsInChildren<Light>(true))
                        UnityEngine.Object.DestroyImmediate(l);
                    foreach (ParticleSystem p in pickerPrefab.GetComponentsInChildren<ParticleSystem>(true))
                        UnityEngine.Object.DestroyImmediate(p);
                    foreach (RoR2.Highlight h in pickerPrefab.GetComponentsInChildren<RoR2.Highlight>(true))
                        UnityEngine.Object.DestroyImmediate(h);
                    foreach (PingInfoProvider pi in pickerPrefab.GetComponentsInChildren<PingInfoProvider>(true))
                        UnityEngine.Object.DestroyImmediate(pi);

                    // Without a picker the clone is useless, so pickerPrefab is cleared to make
                    // Open take the direct-trade path.
                    var picker = pickerPrefab.GetComponent<PickupPickerController>();
                    if (!picker)
                    {
                        Plugin.Log.LogWarning("Command cube has no picker; Newt's trade menu is off.");
                        pickerPrefab = null;
                        return;
                    }
                    // Switching the cube's persistent, inspector-wired listeners off keeps its own
                    // selection and interaction behaviour from firing; Open adds its own runtime
                    // listener instead.
                    Mute(picker.onPickupSelected);
                    Mute(picker.onUniquePickupSelected);
                    Mute(picker.onServerInteractionBegin);
                    // The picker is spawned at Newt's position, so a very large cutoff keeps
                    // distance from ending the interaction.
                    picker.cutoffDistance = 10000f;
                    picker.contextString = Context;
                    picker.panelPrefab = Recolor(picker.panelPrefab);
                }
                catch (Exception e)
                {
                    // Any exception during setup leaves pickerPrefab null, which turns the menu
                    // off rather than leaving a half-built prefab.
                    Plugin.Log.LogError("Newt's trade menu failed to set up: " + e);
                    pickerPrefab = null;
                }
            };
        }

        /// <summary>
        /// Only persistent listeners are counted and switched off; listeners added at runtime with
        /// AddListener are left alone.
        /// </summary>
        private static void Mute(UnityEngine.Events.UnityEventBase ev)
        {
            if (ev == null) return;
            for (int i = 0; i < ev.GetPersistentEventCount(); i++)
                ev.SetPersistentListenerState(i, UnityEngine.Events.UnityEventCallState.Off);
        }

        /// <summary>
        /// Works on a clone, so the cube's own panel keeps its colors; the third argument false
        /// means the clone is not registered for networking.
        /// </summary>
        private static GameObject Recolor(GameObject panelPrefab)
        {
            if (!panelPrefab) return null;
            GameObject panel = PrefabAPI.InstantiateClone(panelPrefab, "NewtTradePickerPanel", false);
            foreach (Image img in panel.GetComponentsInChildren<Image>(true))
            {
                if (!img) continue;
                Color c = img.color;
                // Weighted brightness of the original color, from 0 to 1. Example: white gives 1
                // and becomes Blue, black gives 0 and becomes DeepBlue, and a mid grey of 0.5
                // lands halfway between; alpha is kept from the original.
                float lum = c.r * 0.3f + c.g * 0.59f + c.b * 0.11f;
                Color blue = Color.Lerp(DeepBlue, Blue, lum);
                img.color = new Color(blue.r, blue.g, blue.b, c.a);
            }
            // The heading gets our own title token.
            foreach (LanguageTextMeshController l in panel.GetComponentsInChildren<LanguageTextMeshController>(true))
            {
                if (!l) continue;
                // Logs every text token on the panel, so the heading match below can be checked
                // against what the panel really carries.
                Plugin.Log.LogInfo("Trade menu text token: " + l.token);
                string t = l.token ?? "";
                // Any token containing one of these words, in any case, is treated as the heading
                // and given TitleToken; a null token is read as empty and never matches.
                bool heading = t.IndexOf("COMMAND", StringComparison.OrdinalIgnoreCase) >= 0
                    || t.IndexOf("PICKER", StringComparison.OrdinalIgnoreCase) >= 0
                    || t.IndexOf("ARTIFACT", StringComparison.OrdinalIgnoreCase) >= 0
                    || t.IndexOf("CHOOSE", StringComparison.OrdinalIgnoreCase) >= 0;
                if (heading)
                    l.token = TitleToken;
            }
            return panel;
        }

        /// <summary>
        /// Matches by prefix because an instantiated panel gets a suffix added to the prefab name.
        /// </summary>
        internal static bool IsOurPanel(PickupPickerPanel p)
            => p && p.gameObject.name.StartsWith("NewtTradePickerPanel", StringComparison.Ordinal);

        /// <summary>
        /// Panel images are recolored with the blue tones while each keeps its own alpha; the title
        /// effect is added at the end.
        /// </summary>
        internal static void PaintPanel(PickupPickerPanel p)
        {
            if (p.coloredImages != null)
                foreach (Image img in p.coloredImages)
                    if (img) img.color = new Color(Blue.r, Blue.g, Blue.b, img.color.a);
            if (p.darkColoredImages != null)
                foreach (Image img in p.darkColoredImages)
                    if (img) img.color = new Color(DeepBlue.r, DeepBlue.g, DeepBlue.b, img.color.a);
            ShakeTitle(p);
        }

        // The moons beside the heading are blue crescents drawn once into a small texture.
        private static Sprite moonSprite;
        private static Sprite MoonSprite()
        {
            // The sprite is built on first use and reused for every moon afterwards.
            if (moonSprite) return moonSprite;
            const int n = 64;
            Texture2D t = new Texture2D(n, n, TextureFormat.RGBA32, false);
            t.filterMode = FilterMode.Bilinear;
            t.wrapMode = TextureWrapMode.Clamp;
            const float r = 29.44f, cy = 32f, cut = 12.8f;
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                {
                    float px = x + 0.5f, py = y + 0.5f;
                    // disc is positive inside a circle of radius r centered on the texture, and
                    // bite is positive outside a second circle shifted right by cut with radius
                    // 0.92r; taking the minimum leaves only the crescent between them. Adding 0.5
                    // and clamping gives about a one-pixel soft edge. Example: the pixel at x=31,
                    // y=31 has disc about 28.7 but bite about 13.3 minus 27.1, roughly -13.8, so
                    // its alpha is 0.
                    float disc = r - Mathf.Sqrt((px - cy) * (px - cy) + (py - cy) * (py - cy));
                    float bite = Mathf.Sqrt((px - cy - cut) * (px - cy - cut) + (py - cy) * (py - cy)) - r * 0.92f;
                    float a = Mathf.Clamp01(Mathf.Min(disc, bite) + 0.5f);
                    t.SetPixel(x, y, new Color(1f, 1f, 1f, a));
                }
            t.Apply();
            moonSprite = Sprite.Create(t, new Rect(0, 0, n, n), new Vector2(0.5f, 0.5f));
            return moonSprite;
        }

        /// <summary>
        /// Adds a centered, non-clickable moon image under the title; the mirrored one is flipped
        /// by a negative x scale instead of using a second sprite.
        /// </summary>
        private static RectTransform Moon(Transform title, bool mirrored)
        {
            var go = new GameObject(mirrored ? "MoonRight" : "MoonLeft", typeof(RectTransform));
            go.transform.SetParent(title, false);
            var img = go.AddComponent<Image>();
            img.sprite = MoonSprite();
            img.color = new Color32(0x6F, 0x8F, 0xC4, 0xFF);
            img.raycastTarget = false;
            var rt = (RectTransform)go.transform;
            rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
            rt.localScale = new Vector3(mirrored ? -1f : 1f, 1f, 1f);
            return rt;
        }

        /// <summary>
        /// Because PaintPanel calls this every time, the TitleShake check skips titles already
        /// handled, so the font is not enlarged again and moons are not added twice.
        /// </summary>
        private static void ShakeTitle(PickupPickerPanel p)
        {
            foreach (LanguageTextMeshController l in p.GetComponentsInChildren<LanguageTextMeshController>(true))
            {
                if (!l || l.token != TitleToken) continue;
                var tmp = l.GetComponent<TMP_Text>();
                if (!tmp || tmp.GetComponent<TitleShake>()) continue;
                // Auto sizing is turned off so the enlarged size is actually used.
                tmp.fontSize *= 1.35f;
                tmp.enableAutoSizing = false;
                var shake = tmp.gameObject.AddComponent<TitleShake>();
                shake.text = tmp;
                shake.left = Moon(tmp.transform, false);
                shake.right = Moon(tmp.transform, true);
            }
        }

        /// <summary>
        /// Any count other than 1, including 0, gets the plural form, for example 3 Pearls but 1
        /// Pearl.
        /// </summary>
        private static string Pearls(int n) => "<color=" + PearlYellow + ">" + n + (n != 1 ? " Pearls" : " Pearl") + "</color>";
        private static string Irradiants(int n) => "<color=" + PearlYellow + ">" + n + (n != 1 ? " Irradiant Pearls" : " Irradiant Pearl") + "</color>";

        private static string Scrap(ItemIndex scrap)
        {
            ItemDef d = ItemCatalog.GetItemDef(scrap);
            // Scrap text is colored by the item's tier, with white for other tiers or an unknown
            // item; an index of None is printed as plain Scrap.
            string color = !d ? "#FFFFFF" : d.tier switch
            {
                ItemTier.Tier2 => "#77FF17",
                ItemTier.Tier3 => "#E7543A",
                ItemTier.Boss => PearlYellow,
                _ => "#FFFFFF",
            };
            return "<color=" + color + ">1 " + (scrap == ItemIndex.None ? "Scrap" : ItemName(scrap)) + "</color>";
        }

        private static string Coins(uint n) => "<color=" + PaleBlue + ">" + n + (n != 1 ? " Lunar Coins" : " Lunar Coin") + "</color>";
        /// <summary>
        /// Appends how often a trade can be made per visit, for example once for 1 and 2 times for
        /// 2.
        /// </summary>
        private static string Often(int n) => " <size=80%>(" + (n != 1 ? n + " times" : "once") + " per visit)</size>";

        private static string ItemName(ItemIndex i)
        {
            ItemDef d = ItemCatalog.GetItemDef(i);
            return d ? Language.GetString(d.nameToken) : "?";
        }

        // The recipe printed on each option's tooltip, from the game's own pickup definition,
        // or null when the option is not one of ours.
        private static string Recipe(PickupIndex pickup)
        {
            // Returns null for pickups that are none of the trades here, and Button then leaves
            // that button's tooltip alone.
            PickupDef p = PickupCatalog.GetPickupDef(pickup);
            if (p == null) return null;
            const string arrow = " <color=#8FA3C7>→</color> ";
            EquipmentIndex elegy = EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
            if (p.equipmentIndex != EquipmentIndex.None && p.equipmentIndex == elegy)
            {
                string gets = "<color=" + PaleBlue + ">" + Language.GetString(p.nameToken) + "</color>";
                string lunar = Plugin.ElegyNeedsLunar.Value ? " + <color=#5CA7FF>a random lunar item</color>" : "";
                // The elegy line lists both the pearl price and the irradiant price, each with the
                // optional lunar item; the per-visit count is never shown below 1, so a setting of
                // 0 reads once.
                return Pearls(Plugin.PearlCost) + lunar + arrow + gets
                    + "\n<size=85%>or</size> " + Irradiants(Plugin.IrradiantCost) + lunar + arrow + gets
                    + Often(Math.Max(1, Plugin.TradesPerVisit.Value));
            }
            // Every check below is about items, so equipment other than the elegy ends here.
            if (p.itemIndex == ItemIndex.None) return null;
            if (p.itemIndex == RoR2Content.Items.ShinyPearl.itemIndex)
                return Pearls(Plugin.RefineCost) + arrow + Irradiants(1) + Often(1);
            if (p.itemIndex == ItemCatalog.FindItemIndex("LunarFlower"))
            {
                ItemIndex stone = ItemCatalog.FindItemIndex("TradableRock");
                string gives = "<color=" + PaleBlue + ">" + (stone == ItemIndex.None ? "the stone" : ItemName(stone)) + "</color>";
                // While the promise is still undiscovered by the local user, its name is shown as
                // question marks.
                string wants = "<color=" + PaleBlue + ">"
                    + ((IsSecret(pickup)) ? "???" : Language.GetString(p.nameToken)) + "</color>";
                return gives + arrow + wants + Often(1);
            }
            if (Trade.IsVoid(p.itemIndex))
            {
                // Lists every possible return as alternatives, such as A or B, next to the item,
                // scrap and coin price.
                List<ItemIndex> back = Trade.Counterparts(p.itemIndex);
                string gives = string.Join(" or ", back.ConvertAll(ItemName).ToArray());
                return "<color=" + VoidPurple + ">" + ItemName(p.itemIndex) + "</color>"
                    + " + " + Scrap(Trade.ScrapFor(p.itemIndex)) + " + " + Coins(Trade.CoinsFor(p.itemIndex))
                    + arrow + "<color=" + PaleBlue + ">" + gives + "</color>"
                    + "\n<size=85%>The whole stack turns back.</size>" + Often(1);
            }
            return null;
        }

        internal static void BeforeSetup(PickupPickerPanel p)
            => Traverse.Create(p).Field("_inspectFeatureIsEnabled").SetValue(false);

        // Each button gets a tooltip naming its option and giving its recipe.
        internal static void Button(PickupPickerPanel p, int index)
        {
            // Reads the panel's non-public option array and button list by field name; if either
            // is missing or the index is outside either one, the button is left as it is.
            var options = Traverse.Create(p).Field("pickupOptions").GetValue<PickupPickerController.Option[]>();
            var allocator = Traverse.Create(p).Field("buttonAllocator").GetValue();
            var buttons = allocator == null ? null
                : Traverse.Create(allocator).Field("elements").GetValue() as IList;
            if (options == null || buttons == null || index < 0 || index >= options.Length
                || index >= buttons.Count) return;
            var button = buttons[index] as Component;
            if (!button) return;
            PickupIndex pickup = options[index].pickup.pickupIndex;
            PickupDef def = PickupCatalog.GetPickupDef(pickup);
            string recipe = Recipe(pickup);
            if (def == null || recipe == null) return;
            bool hidden = IsSecret(pickup);
            // For an undiscovered promise, only images that show the pickup's own icon turn black,
            // leaving the button frame alone.
            if (hidden)
            {
                foreach (Image img in button.GetComponentsInChildren<Image>(true))
                    if (img && img.sprite == def.iconSprite) img.color = Color.black;
            }
            // The tooltip provider may sit on the button itself or on a child.
            var tip = button.GetComponent<TooltipProvider>() ?? button.GetComponentInChildren<TooltipProvider>(true);
            if (tip)
            {
                var content = new TooltipContent
                {
                    titleToken = "",
                    overrideTitleText = hidden ? "???" : Language.GetString(def.nameToken),
                    titleColor = def.darkColor,
                    overrideBodyText = !hidden ? recipe : "An unfulfilled promise laying dormant.\n\n" + recipe,
                    bodyColor = Color.white,
                };
                tip.enabled = true;
                tip.SetContent(content);
                // The keeper is reused when the button already has one, and is given both the
                // provider and the content.
                var keep = button.GetComponent<BarterTooltipKeeper>() ?? button.gameObject.AddComponent<BarterTooltipKeeper>();
                keep.tip = tip;
                keep.content = content;
            }
        }

        // The promise item, found by its name token.
        private static PickupIndex promise = PickupIndex.none;
        /// <summary>
        /// The result is cached once found; while no item carries that name token, the item list is
        /// scanned again on every call.
        /// </summary>
        private static PickupIndex Promise()
        {
            if (promise.isValid) return promise;
            foreach (ItemDef d in ItemCatalog.allItemDefs)
            {
                if (!d || d.nameToken != "ENEMIES_RETURNS_JUDGEMENT_ITEM_LUNARFLOWER_NAME") continue;
                promise = PickupCatalog.FindPickupIndex(d.itemIndex);
                break;
            }
            return promise;
        }

        /// <summary>
        /// Only the promise can be secret, and only while the first local user's profile has not
        /// discovered it; with no local user or profile it is shown normally.
        /// </summary>
        private static bool IsSecret(PickupIndex pickup)
        {
            PickupIndex p = Promise();
            if (!p.isValid || pickup != p) return false;
            var local = LocalUserManager.GetFirstLocalUser();
            return local != null && local.userProfile != null && !local.userProfile.HasDiscoveredPickup(p);
        }

        /// <summary>
        /// Remembers which trade a picker option stands for; voidItem and result are set only for
        /// Purify.
        /// </summary>
        private class Choice { public Kind kind; public ItemIndex voidItem = ItemIndex.None, result = ItemIndex.None; }
        private enum Kind { Elegy, Refine, Rock, Purify }

        /// <summary>
        /// Server only. Options are listed in a fixed order (elegy, refine, rock, then each void
        /// item in acquisition order), and options that cannot be afforded right now are shown but
        /// greyed out through available.
        /// </summary>
        internal static void Open(GameObject newt, Inventory inv, Component trader, Interactor who)
        {
            if (!NetworkServer.active || !inv || !newt) return;
            if (!pickerPrefab) { Trade.RunNextDeal(newt, inv); return; }

            var choices = new Dictionary<PickupIndex, Choice>();
            var options = new List<PickupPickerController.Option>();
            // Invalid pickups are skipped, and a pickup already listed keeps its first Choice, so
            // each pickup maps to exactly one trade.
            void Add(PickupIndex p, bool available, Choice c)
            {
                if (!p.isValid || choices.ContainsKey(p)) return;
                choices[p] = c;
                options.Add(new PickupPickerController.Option
                {
                    pickup = new UniquePickup(p),
                    available = available,
                });
            }
            if (Trade.ElegyOffered())
            {
                EquipmentIndex eq = EquipmentCatalog.FindEquipmentIndex(Plugin.ElegyName);
                if (eq != EquipmentIndex.None)
                    Add(PickupCatalog.FindPickupIndex(eq), Trade.ElegyAvailable(inv), new Choice { kind = Kind.Elegy });
            }
            if (Plugin.Refine.Value)
                Add(PickupCatalog.FindPickupIndex(RoR2Content.Items.ShinyPearl.itemIndex), Trade.RefineAvailable(inv), new Choice { kind = Kind.Refine });
            if (Trade.RockAvailable(trader, inv))
            {
                ItemDef give = Trade.RockGive(trader);
                if (give)
                    Add(PickupCatalog.FindPickupIndex(give.itemIndex), true, new Choice { kind = Kind.Rock });
            }
            if (Plugin.Purify.Value)
            {
                bool used = Trade.PurifyUsed(inv);
                // Void items with no permanent stack or no rolled result are left out; all purify
                // options turn unavailable once a purify has been used or the cost cannot be paid.
                foreach (ItemIndex v in inv.itemAcquisitionOrder)
                {
                    if (inv.GetItemCountPermanent(v) <= 0 || !Trade.IsVoid(v)) continue;
                    ItemIndex res = Trade.RollResult(v);
                    if (res == ItemIndex.None) continue;
                    Add(PickupCatalog.FindPickupIndex(v), !used && Trade.CanAfford(inv, v),
                        new Choice { kind = Kind.Purify, voidItem = v, result = res });
                }
            }
            // With nothing to offer, no picker is spawned.
            if (options.Count == 0) return;

            GameObject go = UnityEngine.Object.Instantiate(pickerPrefab, newt.transform.position, Quaternion.identity);
            NetworkServer.Spawn(go);
            var picker = go.GetComponent<PickupPickerController>();
            var janitor = go.AddComponent<NewtPickerJanitor>();
            // The picker is destroyed after any selection, whether or not the trade ran or threw,
            // so each menu serves a single pick.
            picker.onPickupSelected.AddListener(value =>
            {
                try
                {
                    if (choices.TryGetValue(new PickupIndex(value), out Choice c))
                        Do(newt, inv, trader, c);
                }
                catch (Exception e) { Plugin.Log.LogError(e); }
                finally
                {
                    if (go) NetworkServer.Destroy(go);
                }
            });
            picker.SetOptionsServer(options.ToArray());
            // The picker is opened for the player only after a short delay, and not at all if the
            // picker or the interactor is gone by then; janitor.opened is set only once it has
            // opened.
            Plugin.Delay(0.15f, () =>
            {
                if (!go || !who) return;
                picker.OnInteractionBegin(who);
                janitor.opened = true;
                if (openedThisVisit.Add(Trade.Key(inv))) NewtVoice.Say(NewtVoice.MenuOpen, 0.3f, Trade.UserOf(inv));
            });
        }

        /// <summary>
        /// Costs are checked again at pick time, since the inventory may have changed while the
        /// menu was open; a failed check simply does nothing.
        /// </summary>
        private static void Do(GameObject newt, Inventory inv, Component trader, Choice c)
        {
            if (!newt || !inv) return;
            switch (c.kind)
            {
                case Kind.Elegy: if (Trade.ElegyAvailable(inv)) Trade.ElegyTrade(newt, inv); break;
                case Kind.Refine: if (Trade.RefineAvailable(inv)) Trade.RefineTrade(newt, inv); break;
                case Kind.Rock: Trade.DoRock(trader, inv); break;
                case Kind.Purify:
                    if (!Plugin.Purify.Value || Trade.PurifyUsed(inv) || inv.GetItemCountPermanent(c.voidItem) <= 0
                        || !Trade.CanAfford(inv, c.voidItem))
                        return;
                    Trade.DoPurify(newt, inv, c.voidItem, c.result);
                    break;
            }
            // Reached after the elegy, refine and rock cases even if their check failed, but a
            // failed purify check returns before this.
            Talk.Sync(inv);
        }

        private static readonly HashSet<uint> openedThisVisit = new HashSet<uint>();
    }
}
