/*
 * Builds the shopkeeper's chat lines and delivers them from the server. A caller hands Say one of
 * the Line tables below. Pick chooses an entry that differs from the last one taken from that same
 * table, and Send turns it into rich text, then either broadcasts it or addresses it to one
 * player. At send time AnyoneCanTranslate scans every player's body and inventory to decide
 * whether the English or the invented tongue is shown, in which colour, and who is credited.
 * VoidColor, Plain and Waver then colour, link and wobble void words and pearls. The only shared
 * state is lastPicked, keyed by table reference, and the Speaking flag raised around the public
 * broadcast.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace NewtsBargain
{
    /// <summary>
    /// Newt's lines, each in his own tongue with an English rendering;
    /// the English shows when someone present can translate.
    /// </summary>
    internal static class NewtVoice
    {
        // set while Newt's own broadcast goes out
        internal static bool Speaking;
        /// <summary>
        /// Going by their text, each Line holds his tongue first and the English rendering second;
        /// Send reads them as Tongue and English. Like every table here, this array is itself the
        /// key Pick uses to avoid repeating its last choice. A copied or rebuilt array with the
        /// same Line objects would therefore start with no memory. Five entries, so any one
        /// greeting can come back at most every second call.
        /// </summary>
        internal static readonly Line[] Greet =
        {
            new Line("Vëshaal. Far? No. Back.", "Traveler. You think you came far. You came back."),
            new Line("Säethïr. Rivers return. Sëiä.", "Again. Rivers return to where they began. So it is."),
            new Line("Vëshaal. Ënnuvaal waits here.", "Traveler. Time waits here."),
            new Line("Säethïr. Early, late. Same.", "Again. Early or late, it is the same here."),
            new Line("Vëshaal. Answers sought. Coins spent. Sëiä.", "Traveler. Many seek answers. Most spend coins. So it is."),
        };

        /// <summary>
        /// Five greetings whose text speaks of having come back from the end. None of these tables
        /// is in Essential, so with the chatter option off they reach chat only when Say is given a
        /// target player. In the English column "the road" and "Time" carry no highlight; only void
        /// and pearl words are picked out by Plain.
        /// </summary>
        internal static readonly Line[] GreetLoop =
        {
            new Line("Säethïr, vëshaal. Dhäl did not keep you. Ënnuvaal never does.", "Again, traveler. The road did not keep you. Time never does."),
            new Line("Back from the end, vëshaal. It is only another beginning. Sëiä.", "Back from the end, traveler. It is only another beginning. So it is."),
            new Line("Ënnuvaal turned a page, and here you are on it again.", "Time turned a page, and here you are on it again."),
            new Line("Säethïr. My shelves remember you, vëshaal. Sëiä.", "Again. My shelves remember you, traveler. So it is."),
            new Line("You reached the end of Dhäl and found its beginning, vëshaal.", "You reached the end of the road and found its beginning, traveler."),
        };

        /// <summary>
        /// Listed in Essential, so Say still sends these when the chatter option is off. The
        /// speaker option, server and Bazaar checks still apply. The English "Pearls" and the
        /// tongue's words both go through Plain. Only the English matches the pearl pattern here,
        /// giving a yellow word in the translated form and no highlight in the untranslated one.
        /// </summary>
        internal static readonly Line[] PearlLines =
        {
            new Line("Thëssarïn. Fair. Väelith ūm.", "Pearls. Fair. The door is yours."),
            new Line("Thëssarïn for passage. Sëiä.", "Pearls for passage. So it is."),
            new Line("Thëssarïn kaë. Dhäl is yours. Walk wisely.", "Pearls given. The path is yours. Walk it wisely."),
        };

        /// <summary>
        /// Also in Essential. Plain matches "the void" in the English and always writes a long void
        /// match as "The Void", capitalised even mid-sentence. For example, "Time unwinds what the
        /// void twisted" reaches chat with "The Void" purple, linked and wavering, even though
        /// translated text otherwise does not waver. In the tongue column "Nūllaveth" is matched
        /// and kept exactly as written.
        /// </summary>
        internal static readonly Line[] PurifyLines =
        {
            new Line("Ënnuvaal unwinds what Nūllaveth twisted. Sëiä.", "Time unwinds what the void twisted. So it is."),
            new Line("Back to before. Ënnuvaal remembers its shape.", "Back to before. Time remembers its shape."),
            new Line("The void borrows. Ënnuvaal collects. Sëiä.", "The void borrows. Time collects. So it is."),
            new Line("Turned back, vëshaal. As it was meant to be. Sëiä.", "Turned back, traveler. As it was meant to be. So it is."),
            new Line("Nūllaveth forgets. Ënnuvaal never does.", "The void forgets. Time never does."),
            new Line("An hour undone. It is yours again. Sëiä.", "An hour undone. It is yours again. So it is."),
        };

        /// <summary>
        /// Not essential, so these need chatter on or a target. Both columns contain "Pearls".
        /// Plain's pattern finds it in either form, so the yellow word shows whether or not anyone
        /// can translate. In the tongue it sits among wavering letters but does not waver itself.
        /// </summary>
        internal static readonly Line[] TradeIntro =
        {
            new Line("Pearls, vëshaal. Bring them, and we will mïnthar. Sëiä.", "Pearls, traveler. Bring them, and we will trade. So it is."),
            new Line("Bring me Pearls, vëshaal, and my shelves hold more than coin can buy. Sëiä.", "Bring me Pearls, traveler, and my shelves hold more than coin can buy. So it is."),
        };

        /// <summary>
        /// A single Line, not an array. Say takes only arrays, so this reaches chat either wrapped
        /// in a one-element array or through Send directly. A new one-element array each time has
        /// no useful lastPicked history, which for a single line makes no difference to the choice.
        /// </summary>
        internal static readonly Line NewFace = new Line(
            "A new face. Ënnuvaal collects them, vëshaal.",
            "A new face. Time collects them, traveler.");

        /// <summary>
        /// The first of three single lines about the Artificer. MageBody has no entry in
        /// CharacterLines, so a lookup there for that body finds nothing. Its lines live in these
        /// fields and in the MageBody entries of CharacterStage and CharacterLoop. By its text this
        /// one addresses an Artificer who came without company.
        /// </summary>
        internal static readonly Line ArtificerAlone = new Line(
            "Ah. The one Ënnuvaal held. Welcome back, lïraëth.",
            "Ah. The one time held. Welcome back, freed one.");
        /// <summary>
        /// The companion case to the line above: by its text, an Artificer who arrived with other
        /// players. It is a lone Line like the others, so it gets no no-repeat memory.
        /// </summary>
        internal static readonly Line ArtificerWithCompany = new Line(
            "Lïraëth. You brought company this time. Ënnuvaal approves. Sëiä.",
            "Freed one. You brought company this time. Time approves. So it is.");
        /// <summary>
        /// By its text this covers the case where an Artificer is present while one is still shown
        /// frozen. Any English void words here would go through Plain like all others; this one has
        /// none, so it renders as plain italic text when translated.
        /// </summary>
        internal static readonly Line ArtificerStillFrozen = new Line(
            "Lïraëth? And yet you are still frozen over there. Ënnuvaal plays its games again.",
            "Freed one? And yet you are still frozen over there. Time plays its games again.");

        // keyed by body name
        internal static readonly Dictionary<string, Line> CharacterLines = new Dictionary<string, Line>
        {
            { "CommandoBody", new Line("You fight for the ones who sell the stars. Ënnuvaal has watched your kind fall from the sky before, vëshaal.", "You fight for the ones who sell the stars. Time has watched your kind fall from the sky before, traveler.") },
            { "NemCommandoBody", new Line("A familiar face, but not his story. Ënnuvaal knows the difference.", "A familiar face, but not his story. Time knows the difference.") },
            { "RobomandoBody", new Line("A machine wearing a soldier's purpose. Ënnuvaal judges the will, not the shape.", "A machine wearing a soldier's purpose. Time judges the will, not the shape.") },
            { "HuntressBody", new Line("Quiet steps, sharp eyes. Säalun watches hunters too, vëshaal.", "Quiet steps, sharp eyes. The moon watches hunters too, traveler.") },
            { "Bandit2Body", new Line("A thief in my shop. Bold. Keep your hands where Ënnuvaal can see them. Sëiä.", "A thief in my shop. Bold. Keep your hands where time can see them. So it is.") },
            { "ToolbotBody", new Line("Many arms, one purpose. You were built to carry. Carry well, vëshaal.", "Many arms, one purpose. You were built to carry. Carry well, traveler.") },
            { "HANDOverclockedBody", new Line("A janitor, fighting. Ënnuvaal has seen stranger work. Barely.", "A janitor, fighting. Time has seen stranger work. Barely.") },
            { "EngiBody", new Line("You build, and hide behind what you build. The väarun did the same. Sëiä.", "You build, and hide behind what you build. The brothers did the same. So it is.") },
            { "MercBody", new Line("Fast blade, faster mind. Ënnuvaal can barely keep up with you, vëshaal.", "Fast blade, faster mind. Time can barely keep up with you, traveler.") },
            { "NemMercBody", new Line("A blade from another tide of Ënnuvaal. You should not be here. Neither should I. Sëiä.", "A blade from another tide of time. You should not be here. Neither should I. So it is.") },
            { "TreebotBody", new Line("Root and steel, fused. The planet grows strange things, vëshaal.", "Root and steel, fused. The planet grows strange things, traveler.") },
            { "LoaderBody", new Line("Iron fists, steady heart. You came to build, not to fight. Ënnuvaal laughs at plans.", "Iron fists, steady heart. You came to build, not to fight. Time laughs at plans.") },
            { "MinerBody", new Line("You dig for treasure. The planet buries more than gold, vëshaal.", "You dig for treasure. The planet buries more than gold, traveler.") },
            { "CrocoBody", new Line("Caged once, free now. Ënnuvaal remembers your poison. Sëiä.", "Caged once, free now. Time remembers your poison. So it is.") },
            { "ChirrBody", new Line("You befriend the planet's children. Few do. Lïessaë walks with you, vëshaal.", "You befriend the planet's children. Few do. Fortune walks with you, traveler.") },
            { "CaptainBody", new Line("Captain of a ship that should not have come. Your orders do not reach Säalun, vëshaal.", "Captain of a ship that should not have come. Your orders do not reach the moon, traveler.") },
            { "Executioner2Body", new Line("Every kill feeds your weapon. Nūllaveth would approve. I do not. Sëiä.", "Every kill feeds your weapon. The void would approve. I do not. So it is.") },
            { "RocketSurvivorBody", new Line("Loud. Too loud for between Ënnuvaal. Mind my shelves, vëshaal.", "Loud. Too loud for between time. Mind my shelves, traveler.") },
            { "HereticBody", new Line("Kur-skan. Pieces of you scattered to both poles of Säalun, and still you fly. Sëiä.", "Kur-skan. Pieces of you scattered to both poles of the moon, and still you fly. So it is.") },
            { "RailgunnerBody", new Line("You see far, vëshaal. See farther. Ënnuvaal hides in the distance.", "You see far, traveler. See farther. Time hides in the distance.") },
            { "VoidSurvivorBody", new Line("A soldier, unmade by Nūllaveth. You escaped the simulation. Not the hunger. Sëiä.", "A soldier, unmade by the void. You escaped the simulation. Not the hunger. So it is.") },
            { "SeekerBody", new Line("You seek. Good. Ënnuvaal rewards those who ask, vëshaal.", "You seek. Good. Time rewards those who ask, traveler.") },
            { "LunarDragonBody", new Line("Väzhrak. A child of Säalun with wings. You hear me plainly, yes? Few do. Sëiä.", "Dragon. A child of the moon with wings. You hear me plainly, yes? Few do. So it is.") },
            { "FalseSonBody", new Line("Son of khöraan and Ǽurëlith. You wear one face, and carry another's rage. Which will you keep? Sëiä.", "Son of stone and gold. You wear one face, and carry another's rage. Which will you keep? So it is.") },
            { "ChefBody", new Line("A cook among warriors. Bring me something warm, vëshaal. Ënnuvaal is cold here.", "A cook among warriors. Bring me something warm, traveler. Time is cold here.") },
            { "DroneTechBody", new Line("You command the little machines. The Rüstaal watch how you treat them, vëshaal.", "You command the little machines. The metal ones watch how you treat them, traveler.") },
            { "DrifterBody", new Line("Freed from a prison of the Rüstaal. You keep what others throw away. Ënnuvaal does too.", "Freed from a prison of the metal ones. You keep what others throw away. Time does too.") },
            { "Enforcer2Body", new Line("Shield raised, vëshaal. Nothing here will strike you. Mostly. Sëiä.", "Shield raised, traveler. Nothing here will strike you. Mostly. So it is.") },
            { "AcolyteBody", new Line("Devotion brought you here, vëshaal. Ënnuvaal tests devotion. Sëiä.", "Devotion brought you here, traveler. Time tests devotion. So it is.") },
        };

        /// <summary>
        /// Four lines per body name, with text moving from the start of the road to the approach to
        /// the moon. Unlike CharacterLines it has a MageBody entry. Keys use the dictionary's
        /// default comparer, which is ordinal and case-sensitive. They must therefore match
        /// BodyCatalog names exactly, the same way AnyoneCanTranslate compares them. Each four-line
        /// array is a separate Line[], so if one is passed to Say it gets its own lastPicked entry.
        /// </summary>
        internal static readonly Dictionary<string, Line[]> CharacterStage = new Dictionary<string, Line[]>
        {
            { "CommandoBody", new[] { new Line("Those who sell the stars sent you for a lost ship. You found me instead, vëshaal.", "Those who sell the stars sent you for a lost ship. You found me instead, traveler."), new Line("Still standing, soldier. Your pistols speak louder than your orders. Sëiä.", "Still standing, soldier. Your pistols speak louder than your orders. So it is."), new Line("Halfway up the mountain, soldier. The view grows worse from here. Sëiä.", "Halfway up the mountain, soldier. The view grows worse from here. So it is."), new Line("Säalun hangs low over you now. Soldiers march toward it. Few march back.", "The moon hangs low over you now. Soldiers march toward it. Few march back.") } },
            { "MageBody", new[] { new Line("Fire and Ïlun, so early on Dhäl. Ënnuvaal remembers the cold, lïraëth.", "Fire and frost, so early on the road. Time remembers the cold, freed one."), new Line("Your gauntlets hum, lïraëth. The High Court would be proud. Perhaps.", "Your gauntlets hum, freed one. The High Court would be proud. Perhaps."), new Line("Ïlun follows you, lïraëth. It always will. Keep burning.", "The cold follows you, freed one. It always will. Keep burning."), new Line("Säalun watched you freeze once. Burn brighter this time, lïraëth. Sëiä.", "The moon watched you freeze once. Burn brighter this time, freed one. So it is.") } },
            { "NemCommandoBody", new[] { new Line("A soldier who already walked this Dhäl. Do you remember the ending?", "A soldier who already walked this road. Do you remember the ending?"), new Line("Your blade remembers more than you do, vëshaal. Sëiä.", "Your blade remembers more than you do, traveler. So it is."), new Line("This stretch of Dhäl feels familiar to you. I can tell. Sëiä.", "This stretch of road feels familiar to you. I can tell. So it is."), new Line("You reached Säalun once before. It did not end well. Ënnuvaal gives you another try.", "You reached the moon once before. It did not end well. Time gives you another try.") } },
            { "RobomandoBody", new[] { new Line("Small machine. Long Dhäl. Ënnuvaal is patient with the young.", "Small machine. Long road. Time is patient with the young."), new Line("Still ticking. The Rüstaal would be curious about you, vëshaal.", "Still ticking. The metal ones would be curious about you, traveler."), new Line("Your joints creak, little mëkhaal. Dhäl does not care. Oil them.", "Your joints creak, little machine. The road does not care. Oil them."), new Line("A machine walking toward Säalun. Steel does not fear. Good. Sëiä.", "A machine walking toward the moon. Steel does not fear. Good. So it is.") } },
            { "HuntressBody", new[] { new Line("Fresh tracks, thïrrava. Ūrthaal does not know you yet.", "Fresh tracks, huntress. The planet does not know you yet."), new Line("Your arrows find their marks. The planet has started running from you. Sëiä.", "Your arrows find their marks. The planet has started running from you. So it is."), new Line("The prey grows larger, huntress. So do your arrows. Sëiä.", "The prey grows larger, huntress. So do your arrows. So it is."), new Line("Säalun is the greatest prey you will ever chase. Aim true.", "The moon is the greatest prey you will ever chase. Aim true.") } },
            { "Bandit2Body", new[] { new Line("Early to rob me, skëlvar. Come back when you have something worth stealing.", "Early to rob me, thief. Come back when you have something worth stealing."), new Line("Your pockets grow heavier. I count my shelves twice now. Sëiä.", "Your pockets grow heavier. I count my shelves twice now. So it is."), new Line("Halfway rich, skëlvar. Halfway is the dangerous part.", "Halfway rich, thief. Halfway is the dangerous part."), new Line("A king keeps his treasure on Säalun. Kings do not share, vëshaal.", "A king keeps his treasure on the moon. Kings do not share, traveler.") } },
            { "ToolbotBody", new[] { new Line("Freshly unloaded. Do not drop your krätenn on my floor.", "Freshly unloaded. Do not drop your crates on my floor."), new Line("Your cargo grows. Ënnuvaal measures you in crates, vëshaal. Sëiä.", "Your cargo grows. Time measures you in crates, traveler. So it is."), new Line("Heavier load, steeper Dhäl. Your treads will hold. Probably. Sëiä.", "Heavier load, steeper road. Your treads will hold. Probably. So it is."), new Line("A delivery to Säalun. He did not order you. He will sign for you anyway.", "A delivery to the moon. He did not order you. He will sign for you anyway.") } },
            { "HANDOverclockedBody", new[] { new Line("Sweep quickly, janitor. Ënnuvaal leaves dust in every corner.", "Sweep quickly, janitor. Time leaves dust in every corner."), new Line("Still working overtime. Your drones do the cleaning now? Sëiä.", "Still working overtime. Your drones do the cleaning now? So it is."), new Line("The mess grows the deeper you go. Job security, düstaal.", "The mess grows the deeper you go. Job security, janitor."), new Line("Säalun is a mess. Bring a bigger mop, vëshaal.", "The moon is a mess. Bring a bigger mop, traveler.") } },
            { "EngiBody", new[] { new Line("Turrets already? You plan for a long Dhäl, vëshaal.", "Turrets already? You plan for a long road, traveler."), new Line("Your machines grow. The väarun built too. Look where it led them. Sëiä.", "Your machines grow. The brothers built too. Look where it led them. So it is."), new Line("Your tërraval have seen things now. They hold the line better for it.", "Your turrets have seen things now. They hold the line better for it."), new Line("Säalun is full of things built to last. Yours will be tested there.", "The moon is full of things built to last. Yours will be tested there.") } },
            { "MercBody", new[] { new Line("So early, and your blade is already red. Slow down. Ënnuvaal insists.", "So early, and your blade is already red. Slow down. Time insists."), new Line("Faster every stage, vëshaal. Even Ënnuvaal takes notes. Sëiä.", "Faster every stage, traveler. Even time takes notes. So it is."), new Line("Your blade is a blur now. The planet blinks, and you are past it. Sëiä.", "Your blade is a blur now. The planet blinks, and you are past it. So it is."), new Line("A duel waits on Säalun. His hammer swings faster than it looks.", "A duel waits on the moon. His hammer swings faster than it looks.") } },
            { "NemMercBody", new[] { new Line("You came from another ëbbaal. This one does not know you yet.", "You came from another tide. This one does not know you yet."), new Line("Your blade drinks deeper here. Careful, vëshaal. Sëiä.", "Your blade drinks deeper here. Careful, traveler. So it is."), new Line("This ëbbaal pulls harder the deeper you wade. Keep your footing.", "This tide pulls harder the deeper you wade. Keep your footing."), new Line("Two tides meet on Säalun. Neither should be there.", "Two tides meet on the moon. Neither should be there.") } },
            { "TreebotBody", new[] { new Line("A small sprout. The planet watches what you will become, vëshaal.", "A small sprout. The planet watches what you will become, traveler."), new Line("Deeper roots now. You give of yourself to heal. Sëiä.", "Deeper roots now. You give of yourself to heal. So it is."), new Line("Your branches are thick now. The planet leans on you. Sëiä.", "Your branches are thick now. The planet leans on you. So it is."), new Line("A lïessaë climbing toward Säalun. Khöraan and steel wilt there. Will you?", "A flower climbing toward the moon. Stone and steel wilt there. Will you?") } },
            { "LoaderBody", new[] { new Line("A böraal, far from the site. Ūrthaal does not need building.", "A builder, far from the site. The planet does not need building."), new Line("Your fists build momentum. Do not swing at my shelves, vëshaal. Sëiä.", "Your fists build momentum. Do not swing at my shelves, traveler. So it is."), new Line("Halfway built. The hardest steel goes in last, böraal.", "Halfway built. The hardest steel goes in last, builder."), new Line("Säalun was built, and never finished. Bring your hook.", "The moon was built, and never finished. Bring your hook.") } },
            { "MinerBody", new[] { new Line("Shallow digging, vëshaal. The good things lie deeper.", "Shallow digging, traveler. The good things lie deeper."), new Line("Deeper now. You smell Ǽurëlith. So does Ënnuvaal. Sëiä.", "Deeper now. You smell gold. So does time. So it is."), new Line("Past the topsoil now. Ūrthaal grumbles when you dig this deep.", "Past the topsoil now. The planet grumbles when you dig this deep."), new Line("Säalun's depths hold more than ore. Dig carefully, vëshaal.", "The moon's depths hold more than ore. Dig carefully, traveler.") } },
            { "CrocoBody", new[] { new Line("You walk like the bars are still there, väar. Ënnuvaal sees the shape they left. Sëiä.", "You walk like the bars are still there, brother. Time sees the shape they left. So it is."), new Line("The door stood open long ago. Still, you count the steps to it, väar.", "The door stood open long ago. Still, you count the steps to it, brother."), new Line("A cage taught you where Ūrthaal ends. Ūrthaal has no such edge. That frightens you. Sëiä.", "A cage taught you where the planet ends. The planet has no such edge. That frightens you. So it is."), new Line("Säalun holds a king who built bars from his own hatred and called them a throne. Do not build yours, väar. Sëiä.", "The moon holds a king who built bars from his own hatred and called them a throne. Do not build yours, brother. So it is.") } },
            { "ChirrBody", new[] { new Line("Ūrthaal's children greet you, ämïr. Not all of them stay friendly.", "The planet's children greet you, friend. Not all of them stay friendly."), new Line("More friends at your side. The planet's children speak of you. Sëiä.", "More friends at your side. The planet's children speak of you. So it is."), new Line("Your friends follow you deeper. Few would. Sëiä.", "Your friends follow you deeper. Few would. So it is."), new Line("Säalun's children are not like the planet's. They will not be befriended.", "The moon's children are not like the planet's. They will not be befriended.") } },
            { "CaptainBody", new[] { new Line("A captain without a deck. Your crew is scattered, vëshaal.", "A captain without a deck. Your crew is scattered, traveler."), new Line("Beacons from above, captain. Your ship still answers. For now. Sëiä.", "Beacons from above, captain. Your ship still answers. For now. So it is."), new Line("The beacons fall faster now, vöranth. Your ship knows you are close.", "The beacons fall faster now, captain. Your ship knows you are close."), new Line("Säalun pulled your ship down, captain. Now you climb to meet it.", "The moon pulled your ship down, captain. Now you climb to meet it.") } },
            { "Executioner2Body", new[] { new Line("Your weapon is hungry already. Feed it slowly, vëshaal.", "Your weapon is hungry already. Feed it slowly, traveler."), new Line("Your charges stack higher. The planet's creatures grow fewer. Sëiä.", "Your charges stack higher. The planet's creatures grow fewer. So it is."), new Line("The planet goes quiet when you pass. Your weapon prefers it loud. Sëiä.", "The planet goes quiet when you pass. Your weapon prefers it loud. So it is."), new Line("Säalun's guardians are many. Your weapon will feast.", "The moon's guardians are many. Your weapon will feast.") } },
            { "RocketSurvivorBody", new[] { new Line("Explosions this early. Ënnuvaal covers its ears, vëshaal.", "Explosions this early. Time covers its ears, traveler."), new Line("Louder still. My shelves are rattling. Sëiä.", "Louder still. My shelves are rattling. So it is."), new Line("Half of Ūrthaal heard you. The other half will soon.", "Half the planet heard you. The other half will soon."), new Line("Bring your biggest rocket to Säalun. He will not be impressed. Bring it anyway.", "Bring your biggest rocket to the moon. He will not be impressed. Bring it anyway.") } },
            { "HereticBody", new[] { new Line("Kur-skan. Four heresies, one body. Ūrthaal does not know what to make of you.", "Kur-skan. Four heresies, one body. The planet does not know what to make of you."), new Line("Säalun calls to its stolen pieces. Do you hear it, Kur-skan? Sëiä.", "The moon calls to its stolen pieces. Do you hear it, Kur-skan? So it is."), new Line("Your heresies grow restless the closer you get. Sëiä.", "Your heresies grow restless the closer you get. So it is."), new Line("Back to Säalun, where your heresies were born. He will want them back.", "Back to the moon, where your heresies were born. He will want them back.") } },
            { "RailgunnerBody", new[] { new Line("Scope steady, vëshaal. The planet is wide, but you see all of it.", "Scope steady, traveler. The planet is wide, but you see all of it."), new Line("Every shot lands. The creatures hide behind khöraan now. Sëiä.", "Every shot lands. The creatures hide behind stone now. So it is."), new Line("The targets grow bigger in your vëstraal. Fewer misses. Not that you miss.", "The targets grow bigger in your scope. Fewer misses. Not that you miss."), new Line("Säalun is far. Not too far for you.", "The moon is far. Not too far for you.") } },
            { "VoidSurvivorBody", new[] { new Line("Nūllaveth still whispers to you. Do not listen too long.", "The Void still whispers to you. Do not listen too long."), new Line("Your corruption grows. Hold on to yourself, vëshaal. Sëiä.", "Your corruption grows. Hold on to yourself, traveler. So it is."), new Line("Nūllaveth tugs harder this deep. Do not let go of yourself.", "The Void tugs harder this deep. Do not let go of yourself."), new Line("Säalun sits closer to Nūllaveth than he admits. You will feel it there.", "The moon sits closer to The Void than he admits. You will feel it there.") } },
            { "SeekerBody", new[] { new Line("Still searching? Answers come slowly, ësyrën.", "Still searching? Answers come slowly, seeker."), new Line("Your chakras bloom. Your Dhäl narrows. Good. Sëiä.", "Your chakras bloom. Your path narrows. Good. So it is."), new Line("Your questions grow sharper. The answers grow quieter. Sëiä.", "Your questions grow sharper. The answers grow quieter. So it is."), new Line("What you seek waits above. Or below. Ënnuvaal will not say.", "What you seek waits above. Or below. Time will not say.") } },
            { "LunarDragonBody", new[] { new Line("Väzhrak, ämïr. Säalun's tongue sits easy in your ears. Speak freely here. Sëiä.", "Dragon, friend. The moon's tongue sits easy in your ears. Speak freely here. So it is."), new Line("Your fire leaves glass on Ūrthaal, väzhrak. Old glass. Säalun glass.", "Your fire leaves glass on the planet, dragon. Old glass. Moon glass."), new Line("Deep now, väzhrak. Fold your wings in my shop. Nothing here will bite. Sëiä.", "Deep now, dragon. Fold your wings in my shop. Nothing here will bite. So it is."), new Line("He saw you, väzhrak. Säalun's king. He did not expect wings to come home.", "He saw you, dragon. The moon's king. He did not expect wings to come home.") } },
            { "FalseSonBody", new[] { new Line("Son of khöraan and Ǽurëlith. Shaped by devoted hands, woken by a golden heart. Sëiä.", "Son of stone and gold. Shaped by devoted hands, woken by a golden heart. So it is."), new Line("Hatred in one hand, passion in the other. Carry both carefully, son. Sëiä.", "Hatred in one hand, passion in the other. Carry both carefully, son. So it is."), new Line("Khöraan grows heavy the deeper you walk, son. You carry it well. Sëiä.", "Stone grows heavy the deeper you walk, son. You carry it well. So it is."), new Line("The one whose rage you carry waits on Säalun. Will you give it back?", "The one whose rage you carry waits on the moon. Will you give it back?") } },
            { "ChefBody", new[] { new Line("The kitchen opens ëarvun. What is on the menu, brävel?", "The kitchen opens early. What is on the menu, cook?"), new Line("You season your enemies well. The planet tastes of smoke now. Sëiä.", "You season your enemies well. The planet tastes of smoke now. So it is."), new Line("The ingredients grow wilder. So does your cooking. Sëiä.", "The ingredients grow wilder. So does your cooking. So it is."), new Line("Cook for Säalun. He has not eaten in eons. Perhaps that is the problem.", "Cook for the moon. He has not eaten in eons. Perhaps that is the problem.") } },
            { "DroneTechBody", new[] { new Line("Few fïlliän yet, operator. Build them carefully.", "Few drones yet, operator. Build them carefully."), new Line("Your machines multiply. The Rüstaal watch closer now. Sëiä.", "Your machines multiply. The metal ones watch closer now. So it is."), new Line("Your fïlliän fly tighter now. Ūrthaal watches the sky.", "Your flock flies tighter now. The planet watches the sky."), new Line("Säalun has machines of its own. They will not answer to you.", "The moon has machines of its own. They will not answer to you.") } },
            { "DrifterBody", new[] { new Line("Collecting scraps already. Ënnuvaal collects too.", "Collecting scraps already. Time collects too."), new Line("A heavier pack, vëshaal. What will you keep? What will you let go? Sëiä.", "A heavier pack, traveler. What will you keep? What will you let go? So it is."), new Line("Your bag is full, and Dhäl is long. Choose what stays.", "Your bag is full, and the road is long. Choose what stays."), new Line("Säalun holds the best scraps. And the worst guard.", "The moon holds the best scraps. And the worst guard.") } },
            { "Enforcer2Body", new[] { new Line("Ärvaal up, so ëarvun. Good habits.", "Shield up, so early. Good habits."), new Line("Your shield is dented. My shelves are not. Keep it that way. Sëiä.", "Your shield is dented. My shelves are not. Keep it that way. So it is."), new Line("More dents, and still standing. The ärvaal holds. So does the hand behind it.", "More dents, and still standing. The shield holds. So does the hand behind it."), new Line("Säalun tests every wall. Hold, vëshaal.", "The moon tests every wall. Hold, traveler.") } },
            { "AcolyteBody", new[] { new Line("Devoted from the first step. Dhäl will test that.", "Devoted from the first step. The road will test that."), new Line("Your faith is steady. The planet bends to it, a little. Sëiä.", "Your faith is steady. The planet bends to it, a little. So it is."), new Line("Dhäl tests your faith, and it holds. For now. Sëiä.", "The road tests your faith, and it holds. For now. So it is."), new Line("Säalun has gods of its own. Do not pray to them, vëshaal.", "The moon has gods of its own. Do not pray to them, traveler.") } },
        };

        /// <summary>
        /// Per body name, four groups of three lines following the same road-to-moon progression as
        /// CharacterStage. Each inner group is its own Line[]. A group passed to Say keeps its own
        /// no-repeat memory, so two groups of one character never block each other's choices. The
        /// outer Line[][] cannot itself be passed to Say or Pick. The text references "Kur-skan"
        /// and similar names verbatim; only void and pearl words get colour.
        /// </summary>
        internal static readonly Dictionary<string, Line[][]> CharacterLoop = new Dictionary<string, Line[][]>
        {
            { "CommandoBody", new[] { new[] { new Line("Säethïr, soldier. The stars stopped waiting for your report long ago. Sëiä.", "Again, soldier. The stars stopped waiting for your report long ago. So it is."), new Line("Säethïr, soldier. Same pistols, different you. Sëiä.", "Again, soldier. Same pistols, different you. So it is."), new Line("Another tour. The stars send no relief, so you send yourself. Sëiä.", "Another tour. The stars send no relief, so you send yourself. So it is.") }, new[] { new Line("Ënnuvaal knows your face by now, soldier. It still cannot learn your name.", "Time knows your face by now, soldier. It still cannot learn your name."), new Line("Those who sell the stars count you as lost. Ënnuvaal counts you as returning.", "Those who sell the stars count you as lost. Time counts you as returning."), new Line("Your pistols never cool, soldier. Ūrthaal never stops sending targets.", "Your pistols never cool, soldier. The planet never stops sending targets.") }, new[] { new Line("Deeper, säethïr. You know every ridge of Dhäl now, soldier.", "Deeper, again. You know every ridge of this road now, soldier."), new Line("Orders are for those who expect to return. You stopped expecting. Sëiä.", "Orders are for those who expect to return. You stopped expecting. So it is."), new Line("A soldier who keeps marching becomes the march itself, vëshaal.", "A soldier who keeps marching becomes the march itself, traveler.") }, new[] { new Line("Säalun has seen you climb before. It still braces itself.", "The moon has seen you climb before. It still braces itself."), new Line("Säalun again, soldier. You know where he stands. He knows where you will.", "The moon again, soldier. You know where he stands. He knows where you will."), new Line("The last march of this loop. Make it count, soldier. Sëiä.", "The last march of this loop. Make it count, soldier. So it is.") } } },
            { "MageBody", new[] { new[] { new Line("Säethïr, lïraëth. Ënnuvaal could not keep you then. It cannot hold you now.", "Again, freed one. Time could not keep you then. It cannot hold you now."), new Line("Säethïr, lïraëth. Ïlun does not get a second chance.", "Again, freed one. The cold does not get a second chance."), new Line("Fresh snow on Dhäl, lïraëth. Melt it. Sëiä.", "Fresh snow on the road, freed one. Melt it. So it is.") }, new[] { new Line("The High Court never taught this lesson, lïraëth. Ënnuvaal does.", "The High Court never taught this lesson, freed one. Time does."), new Line("Every loop, your fire burns hotter. Ënnuvaal warms its hands. Sëiä.", "Every loop, your fire burns hotter. Time warms its hands. So it is."), new Line("Your gauntlets remember every loop, lïraëth. They hum louder now.", "Your gauntlets remember every loop, freed one. They hum louder now.") }, new[] { new Line("Ïlun calls your name each loop. Each loop, you answer with fire. Sëiä.", "The cold calls your name each loop. Each loop, you answer with fire. So it is."), new Line("Fire melts, frost holds. You carry both, lïraëth. Ënnuvaal envies the balance.", "Fire melts, frost holds. You carry both, freed one. Time envies the balance."), new Line("The brightest mind among the stars, walking in circles. Ënnuvaal finds it funny. I do not.", "The brightest mind among the stars, walking in circles. Time finds it funny. I do not.") }, new[] { new Line("Säalun, säethïr. It froze you once, lïraëth. Never again.", "The moon, again. It froze you once, freed one. Never again."), new Line("He waits on Säalun, and he remembers you. Burn brighter, lïraëth. Sëiä.", "He waits on the moon, and he remembers you. Burn brighter, freed one. So it is."), new Line("Ïlun is strongest near Säalun. So are you, lïraëth.", "The cold is strongest near the moon. So are you, freed one.") } } },
            { "NemCommandoBody", new[] { new[] { new Line("You loop as I do. Perhaps that is why you keep coming here. Sëiä.", "You loop as I do. Perhaps that is why you keep coming here. So it is."), new Line("Another ending, another start. You know Ënnuvaal better than most.", "Another ending, another start. You know time better than most."), new Line("Säethïr. One of you is enough for Ënnuvaal. It keeps sending two.", "Again. One of you is enough for time. It keeps sending two.") }, new[] { new Line("Your sword has seen more loops than my shelves, vëshaal. Sëiä.", "Your sword has seen more loops than my shelves, traveler. So it is."), new Line("Each loop, your memory and Ūrthaal disagree a little more. Sëiä.", "Each loop, your memory and the planet disagree a little more. So it is."), new Line("You walk this Dhäl like a soldier who already read the ending.", "You walk this road like a soldier who already read the ending.") }, new[] { new Line("You have seen this loop end before. Do not tell me how. Sëiä.", "You have seen this loop end before. Do not tell me how. So it is."), new Line("Ënnuvaal frayed you once, vëshaal. You tied the ends back yourself.", "Time frayed you once, traveler. You tied the ends back yourself."), new Line("Two stories, one soldier. Ënnuvaal reads them both. Sëiä.", "Two stories, one soldier. Time reads them both. So it is.") }, new[] { new Line("Säalun again. Last time, it ended badly. This time, Ënnuvaal is curious.", "The moon again. Last time, it ended badly. This time, time is curious."), new Line("You know the way to Säalun better than its builder, vëshaal.", "You know the way to the moon better than its builder, traveler."), new Line("Säalun did not break you then. It will not now. Sëiä.", "The moon did not break you then. It will not now. So it is.") } } },
            { "RobomandoBody", new[] { new[] { new Line("Wound up and sent around, säethïr. Ënnuvaal admires a good mechanism.", "Wound up and sent around again. Time admires a good mechanism."), new Line("Gears turn, gears return. Ënnuvaal hums along with you.", "Gears turn, gears return. Time hums along with you."), new Line("Rebooted, little mëkhaal? No. You never shut down. Sëiä.", "Rebooted, little machine? No. You never shut down. So it is.") }, new[] { new Line("Still running, little machine. Your battery outlasts the planet. Sëiä.", "Still running, little machine. Your battery outlasts the planet. So it is."), new Line("Rust is only Ënnuvaal saying hello, little mëkhaal.", "Rust is only time saying hello, little machine."), new Line("The Rüstaal would call you primitive, mëkhaal. They have never looped. Sëiä.", "The metal ones would call you primitive, machine. They have never looped. So it is.") }, new[] { new Line("Säethïr. Your circuits hum the same song every loop. I have learned the words. Sëiä.", "Again. Your circuits hum the same song every loop. I have learned the words. So it is."), new Line("A soldier's purpose, a mëkhaal's patience. Ënnuvaal likes the pairing.", "A soldier's purpose, a machine's patience. Time likes the pairing."), new Line("Deeper, and your gears do not slow, mëkhaal. Good. Sëiä.", "Deeper, and your gears do not slow, machine. Good. So it is.") }, new[] { new Line("Säalun again, little mëkhaal. Steel still does not fear.", "The moon again, little machine. Steel still does not fear."), new Line("He built things on Säalun too, mëkhaal. None of them loop like you.", "He built things on the moon too, machine. None of them loop like you."), new Line("Wind yourself tight, mëkhaal. Säalun is close. Sëiä.", "Wind yourself tight, machine. The moon is close. So it is.") } } },
            { "HuntressBody", new[] { new[] { new Line("The hunt circles back. Even Säalun cannot hide from a patient hunter.", "The hunt circles back. Even the moon cannot hide from a patient hunter."), new Line("Your quiver refills. The planet's creatures never learn. Sëiä.", "Your quiver refills. The planet's creatures never learn. So it is."), new Line("Fresh tracks again, thïrrava. Ūrthaal still pretends not to know you.", "Fresh tracks again, huntress. The planet still pretends not to know you.") }, new[] { new Line("Ūrthaal's creatures tell stories about you now, thïrrava. Sëiä.", "The planet's creatures tell stories about you now, huntress. So it is."), new Line("Every loop, the trail is fresh. Every loop, you read it faster, thïrrava.", "Every loop, the trail is fresh. Every loop, you read it faster, huntress."), new Line("Quiet steps, säethïr. The prey hears them anyway now.", "Quiet steps, again. The prey hears them anyway now.") }, new[] { new Line("The prey grows larger each loop, thïrrava. So does the hunter. Sëiä.", "The prey grows larger each loop, huntress. So does the hunter. So it is."), new Line("A hunter who never rests becomes the forest, vëshaal.", "A hunter who never rests becomes the forest, traveler."), new Line("Ënnuvaal is the oldest prey, thïrrava. Even you cannot catch it.", "Time is the oldest prey, huntress. Even you cannot catch it.") }, new[] { new Line("Säethïr, huntress. Säalun watched your last hunt. It is nervous now.", "Again, huntress. The moon watched your last hunt. It is nervous now."), new Line("Säalun's prey cannot outrun you. Ënnuvaal barely can.", "The moon's prey cannot outrun you. Time barely can."), new Line("The great prey waits on Säalun again. Draw slowly, thïrrava. Sëiä.", "The great prey waits on the moon again. Draw slowly, huntress. So it is.") } } },
            { "Bandit2Body", new[] { new[] { new Line("Säethïr, skëlvar. Ënnuvaal cannot be pickpocketed. I have checked. Sëiä.", "Again, thief. Time cannot be pickpocketed. I have checked. So it is."), new Line("Back for more, skëlvar? I keep nothing worth taking. Mostly.", "Back for more, thief? I keep nothing worth taking. Mostly."), new Line("Empty pockets again, skëlvar. Ënnuvaal took your last haul.", "Empty pockets again, thief. Time took your last haul.") }, new[] { new Line("Säethïr. Every loop your bounty grows. So does mine. Sëiä.", "Again. Every loop your bounty grows. So does mine. So it is."), new Line("You stole a loop from Ënnuvaal, skëlvar. It wants it back. Sëiä.", "You stole a loop from time, thief. It wants it back. So it is."), new Line("Your knife is quicker than my eyes now, skëlvar. I count twice.", "Your knife is quicker than my eyes now, thief. I count twice.") }, new[] { new Line("Säethïr. Your hat has seen more vaults than my shelves.", "Again. Your hat has seen more vaults than my shelves."), new Line("Some debts Ënnuvaal never collects. Yours is not one of them, skëlvar.", "Some debts time never collects. Yours is not one of them, thief."), new Line("The deeper the vault, the sweeter the haul. Careful, skëlvar. Sëiä.", "The deeper the vault, the sweeter the haul. Careful, thief. So it is.") }, new[] { new Line("A king keeps his treasure on Säalun, säethïr. He still does not share.", "A king keeps his treasure on the moon, again. He still does not share."), new Line("You robbed Säalun once, skëlvar. He has changed the locks.", "You robbed the moon once, thief. He has changed the locks."), new Line("Säalun is close. Hands where Ënnuvaal can see them, skëlvar. Sëiä.", "The moon is close. Hands where time can see them, thief. So it is.") } } },
            { "ToolbotBody", new[] { new[] { new Line("Round trip, säethïr. Even freight returns to the dock. Sëiä.", "Round trip, again. Even freight returns to the dock. So it is."), new Line("Restocked. Reloaded. Rerouted. Sëiä.", "Restocked. Reloaded. Rerouted. So it is."), new Line("Unloaded, säethïr. Do not drop your krätenn on my floor this time.", "Unloaded, again. Do not drop your crates on my floor this time.") }, new[] { new Line("Your treads leave grooves in Ënnuvaal. Wipe them off my floor.", "Your treads leave grooves in time. Wipe them off my floor."), new Line("Säethïr. Your manifest grows longer than Ënnuvaal's. Sëiä.", "Again. Your manifest grows longer than time's. So it is."), new Line("Krätenn in, krätenn out. Ënnuvaal keeps the receipts.", "Crates in, crates out. Time keeps the receipts.") }, new[] { new Line("No breaks, no rest, no complaints. Ënnuvaal admires a good worker.", "No breaks, no rest, no complaints. Time admires a good worker."), new Line("Heavier every loop, mëkhaal. Ūrthaal groans under your treads. Sëiä.", "Heavier every loop, machine. The planet groans under your treads. So it is."), new Line("Four arms, one route. You could drive it blind now, vëshaal.", "Four arms, one route. You could drive it blind now, traveler.") }, new[] { new Line("Another delivery to Säalun. He still did not order you. Sëiä.", "Another delivery to the moon. He still did not order you. So it is."), new Line("Säalun is close. Sign here, mëkhaal. Ënnuvaal always collects.", "The moon is close. Sign here, machine. Time always collects."), new Line("Fragile cargo, säethïr. Handle Säalun with care.", "Fragile cargo, again. Handle the moon with care.") } } },
            { "HANDOverclockedBody", new[] { new[] { new Line("Säethïr? The planet will not stay clean. Ënnuvaal makes sure of it. Sëiä.", "Again? The planet will not stay clean. Time makes sure of it. So it is."), new Line("The dust returns. So do you. A fair fight. Sëiä.", "The dust returns. So do you. A fair fight. So it is."), new Line("New shift, düstaal. Same mess.", "New shift, janitor. Same mess.") }, new[] { new Line("Overtime, säethïr. Ënnuvaal does not pay hourly, janitor.", "Overtime, again. Time does not pay hourly, janitor."), new Line("Your drones hum while they heal. Ënnuvaal finds it soothing. Sëiä.", "Your drones hum while they heal. Time finds it soothing. So it is."), new Line("Ūrthaal makes messes faster than you clean them. Säethïr, düstaal.", "The planet makes messes faster than you clean them. Again, janitor.") }, new[] { new Line("Ënnuvaal has seen many workers retire. Not you, düstaal.", "Time has seen many workers retire. Not you, janitor."), new Line("Your hammer sweeps wider every loop, düstaal. The dust fears you. Sëiä.", "Your hammer sweeps wider every loop, janitor. The dust fears you. So it is."), new Line("Deep cleaning, vëshaal. The deepest corners hold the worst.", "Deep cleaning, traveler. The deepest corners hold the worst.") }, new[] { new Line("Säalun, säethïr. Still a mess, düstaal.", "The moon, again. Still a mess, janitor."), new Line("He never cleans up after himself on Säalun. Someone must. Sëiä.", "He never cleans up after himself on the moon. Someone must. So it is."), new Line("Bring the big mop, düstaal. Säalun is close.", "Bring the big mop, janitor. The moon is close.") } } },
            { "EngiBody", new[] { new[] { new Line("Back with blueprints from the last loop. Ënnuvaal approves of iteration.", "Back with blueprints from the last loop. Time approves of iteration."), new Line("Version two. Version three. Ënnuvaal stopped counting. Sëiä.", "Version two. Version three. Time stopped counting. So it is."), new Line("New loop, new plans. Same tërraval, vëshaal.", "New loop, new plans. Same turrets, traveler.") }, new[] { new Line("Your tërraval remember the last loop. Do you?", "Your turrets remember the last loop. Do you?"), new Line("Each loop, a better design. Each loop, the same enemies. Sëiä.", "Each loop, a better design. Each loop, the same enemies. So it is."), new Line("Säethïr. Your tërraval aim before you do now.", "Again. Your turrets aim before you do now.") }, new[] { new Line("The väarun never finished their work either, vëshaal.", "The brothers never finished their work either, traveler."), new Line("Every wall you build, Ënnuvaal tests. They hold longer now. Sëiä.", "Every wall you build, time tests. They hold longer now. So it is."), new Line("Deeper, and your tërraval still outnumber your worries.", "Deeper, and your turrets still outnumber your worries.") }, new[] { new Line("Säalun was built by better hands than yours. Not by much, vëshaal.", "The moon was built by better hands than yours. Not by much, traveler."), new Line("Säalun again. Bring the turrets that worked last time. Sëiä.", "The moon again. Bring the turrets that worked last time. So it is."), new Line("His machines do not iterate, vëshaal. Yours do. That is your edge.", "His machines do not iterate, traveler. Yours do. That is your edge.") } } },
            { "MercBody", new[] { new[] { new Line("You cut through Ënnuvaal itself, it seems. Säethïr. Sëiä.", "You cut through time itself, it seems. Again. So it is."), new Line("Säethïr, and faster. Soon you will arrive before you leave. Sëiä.", "Again, and faster. Soon you will arrive before you leave. So it is."), new Line("A new loop, and your blade is already drawn, vëshaal.", "A new loop, and your blade is already drawn, traveler.") }, new[] { new Line("Your blade has cut this Dhäl before. It knows the way.", "Your blade has cut this road before. It knows the way."), new Line("Ënnuvaal tried to follow your blade once. It got dizzy. Sëiä.", "Time tried to follow your blade once. It got dizzy. So it is."), new Line("Säethïr. Your blade is quieter now. The quiet ones are the most dangerous.", "Again. Your blade is quieter now. The quiet ones are the most dangerous.") }, new[] { new Line("Every loop, a little more of you becomes the blade. Careful, vëshaal.", "Every loop, a little more of you becomes the blade. Careful, traveler."), new Line("Speed is a way of standing still while Ënnuvaal moves. Sëiä.", "Speed is a way of standing still while time moves. So it is."), new Line("Deeper, and still you do not blink, vëshaal.", "Deeper, and still you do not blink, traveler.") }, new[] { new Line("His hammer waits on Säalun, säethïr. You know its rhythm now.", "His hammer waits on the moon, again. You know its rhythm now."), new Line("Säalun again. Steel against hammer. Ënnuvaal has a favorite. I will not say. Sëiä.", "The moon again. Steel against hammer. Time has a favorite. I will not say. So it is."), new Line("Sharpen it, vëshaal. Säalun is close.", "Sharpen it, traveler. The moon is close.") } } },
            { "NemMercBody", new[] { new[] { new Line("You keep cutting between tides. Ënnuvaal has lost track of which one is yours.", "You keep cutting between tides. Time has lost track of which one is yours."), new Line("Which tide is this? You do not know either. Sëiä.", "Which tide is this? You do not know either. So it is."), new Line("Another ëbbaal rises. You ride it like the last. Sëiä.", "Another tide rises. You ride it like the last. So it is.") }, new[] { new Line("Another tide, another cut. Ënnuvaal bleeds a little each loop.", "Another tide, another cut. Time bleeds a little each loop."), new Line("The tides argue over you, vëshaal. Ënnuvaal will not settle it.", "The tides argue over you, traveler. Time will not settle it."), new Line("Säethïr. Your blade remembers both tides. Do you? Sëiä.", "Again. Your blade remembers both tides. Do you? So it is.") }, new[] { new Line("Two ëbbaal, one edge. Ënnuvaal watches it closely.", "Two tides, one edge. Time watches it closely."), new Line("The deeper you wade, the less you remember the shore, vëshaal.", "The deeper you wade, the less you remember the shore, traveler."), new Line("Some tides should not meet. You are where they do. Sëiä.", "Some tides should not meet. You are where they do. So it is.") }, new[] { new Line("Two tides meet on Säalun, säethïr. Still, neither should be there.", "Two tides meet on the moon, again. Still, neither should be there."), new Line("Säalun pulls every tide toward it. Even yours, vëshaal.", "The moon pulls every tide toward it. Even yours, traveler."), new Line("Cut cleanly on Säalun. Ënnuvaal is watching both of you. Sëiä.", "Cut cleanly on the moon. Time is watching both of you. So it is.") } } },
            { "TreebotBody", new[] { new[] { new Line("The seasons turn, and you bloom, säethïr. Sëiä.", "The seasons turn, and you bloom again. So it is."), new Line("Another spring. Your petals remember the last Ïlun. Sëiä.", "Another spring. Your petals remember the last winter. So it is."), new Line("Säethïr. The planet plants you, and you grow back.", "Again. The planet plants you, and you grow back.") }, new[] { new Line("Säethïr. You heal what you can and take what you must. Sëiä.", "Again. You heal what you can and take what you must. So it is."), new Line("Ënnuvaal prunes all things, little sprout. You grow back thicker.", "Time prunes all things, little sprout. You grow back thicker."), new Line("Your roots reach under the whole of Ūrthaal now. Sëiä.", "Your roots reach under the whole of the planet now. So it is.") }, new[] { new Line("Even steel needs sunlight, vëshaal. Find some here.", "Even steel needs sunlight, traveler. Find some here."), new Line("Every loop you give a little more of yourself. Leave some for you. Sëiä.", "Every loop you give a little more of yourself. Leave some for you. So it is."), new Line("Ūrthaal leans on you more each loop. You do not bend.", "The planet leans on you more each loop. You do not bend.") }, new[] { new Line("A lïessaë climbing toward Säalun, säethïr. You did not wilt last time.", "A flower climbing toward the moon, again. You did not wilt last time."), new Line("Nothing grows on Säalun. Except you, vëshaal. Sëiä.", "Nothing grows on the moon. Except you, traveler. So it is."), new Line("Säalun is cold. Ënnuvaal says bloom anyway.", "The moon is cold. Time says bloom anyway.") } } },
            { "LoaderBody", new[] { new[] { new Line("Back, säethïr. A good grapple always swings back.", "Back again. A good grapple always swings back."), new Line("Swing out, swing back. Momentum, and Ënnuvaal. Sëiä.", "Swing out, swing back. Momentum, and time. So it is."), new Line("New loop, böraal. The site has not moved.", "New loop, builder. The site has not moved.") }, new[] { new Line("Back to the site. The work is never finished, böraal.", "Back to the site. The work is never finished, builder."), new Line("Säethïr. Your gauntlets have moved mountains. Ūrthaal noticed. Sëiä.", "Again. Your gauntlets have moved mountains. The planet noticed. So it is."), new Line("Every loop, a new blueprint. Every loop, the same fists, böraal.", "Every loop, a new blueprint. Every loop, the same fists, builder.") }, new[] { new Line("Ënnuvaal builds slowly. You build fast. One of you will win.", "Time builds slowly. You build fast. One of you will win."), new Line("The deeper the foundation, the higher the tower, böraal. Sëiä.", "The deeper the foundation, the higher the tower, builder. So it is."), new Line("Your hook never misses now. Ūrthaal has given up hiding ledges.", "Your hook never misses now. The planet has given up hiding ledges.") }, new[] { new Line("Säalun was built, and never finished. Still, böraal.", "The moon was built, and never finished. Still, builder."), new Line("He builds with hatred on Säalun. You build with your hands. Sëiä.", "He builds with hatred on the moon. You build with your hands. So it is."), new Line("Säalun again. Swing high, böraal.", "The moon again. Swing high, builder.") } } },
            { "MinerBody", new[] { new[] { new Line("Back to the surface, back to the dig. Ënnuvaal is the deepest mine. Sëiä.", "Back to the surface, back to the dig. Time is the deepest mine. So it is."), new Line("Back, säethïr, with an empty pack. Ënnuvaal spent your Ǽurëlith, vëshaal.", "Back again with an empty pack. Time spent your gold, traveler."), new Line("Shallow digging again, vëshaal. You know where the good veins are now.", "Shallow digging again, traveler. You know where the good veins are now.") }, new[] { new Line("Deeper every loop. Careful. Some things dig back. Sëiä.", "Deeper every loop. Careful. Some things dig back. So it is."), new Line("Säethïr. Ūrthaal keeps its treasures shallow now. It fears your drill.", "Again. The planet keeps its treasures shallow now. It fears your drill."), new Line("Ǽurëlith sings when you are near. Do not let it fool you.", "Gold sings when you are near. Do not let it fool you.") }, new[] { new Line("Ënnuvaal is buried here too, vëshaal. Do not dig it up. Sëiä.", "Time is buried here too, traveler. Do not dig it up. So it is."), new Line("Every tunnel you dig, Ūrthaal fills back in. Patient planet.", "Every tunnel you dig, the planet fills back in. Patient planet."), new Line("Deep enough to hear the planet's heart, vëshaal. Listen. Sëiä.", "Deep enough to hear the planet's heart, traveler. Listen. So it is.") }, new[] { new Line("Säalun's depths, säethïr. Still more than ore down there.", "The moon's depths, again. Still more than ore down there."), new Line("He digs nothing on Säalun. He only buries. Sëiä.", "He digs nothing on the moon. He only buries. So it is."), new Line("Sharpen the drill, vëshaal. Säalun is hard stone.", "Sharpen the drill, traveler. The moon is hard stone.") } } },
            { "CrocoBody", new[] { new[] { new Line("Säethïr, väar. You run in circles and call it a cage, so it will feel familiar.", "Again, brother. You run in circles and call it a cage, so it will feel familiar."), new Line("Säethïr, väar. One day you will stop looking for the walls.", "Again, brother. One day you will stop looking for the walls."), new Line("A new loop is a new door, väar. You test it as if it were locked. Sëiä.", "A new loop is a new door, brother. You test it as if it were locked. So it is.") }, new[] { new Line("Freedom is a wide room, väar. Some of us still sit in its corner. Sëiä.", "Freedom is a wide room, brother. Some of us still sit in its corner. So it is."), new Line("Ūrthaal is wide, väar. You still pace the same few steps. Sëiä.", "The planet is wide, brother. You still pace the same few steps. So it is."), new Line("A bird raised in a cage sings of the cage. Ënnuvaal hears your song, väar.", "A bird raised in a cage sings of the cage. Time hears your song, brother.") }, new[] { new Line("Ënnuvaal unlocks every door. It cannot make you walk through. Säethïr, väar.", "Time unlocks every door. It cannot make you walk through. Again, brother."), new Line("You fight as if someone still holds the key, väar. No one does. Sëiä.", "You fight as if someone still holds the key, brother. No one does. So it is."), new Line("The hardest bars are the ones that keep you safe, väar.", "The hardest bars are the ones that keep you safe, brother.") }, new[] { new Line("Säalun's king sits in a cage he calls a throne, säethïr. Do not envy him, väar.", "The moon's king sits in a cage he calls a throne, again. Do not envy him, brother."), new Line("He has been free for eons, väar. He has never once left. Sëiä.", "He has been free for eons, brother. He has never once left. So it is."), new Line("When you face him, väar, see what a cage becomes when no one leaves it.", "When you face him, brother, see what a cage becomes when no one leaves it.") } } },
            { "ChirrBody", new[] { new[] { new Line("Säethïr, little friend. The planet sings when you return. Sëiä.", "Again, little friend. The planet sings when you return. So it is."), new Line("More friends than last time. The planet is starting to trust you. Sëiä.", "More friends than last time. The planet is starting to trust you. So it is."), new Line("Ūrthaal's children remember you, ämïr. Some wave. Some hide.", "The planet's children remember you, friend. Some wave. Some hide.") }, new[] { new Line("Säethïr, friend. The planet's children remember your kindness.", "Again, friend. The planet's children remember your kindness."), new Line("Säethïr, ämïr. With every friend you make, Ūrthaal grows softer. Sëiä.", "Again, friend. With every friend you make, the planet grows softer. So it is."), new Line("Not all creatures want to be befriended, ämïr. You try anyway. Good.", "Not all creatures want to be befriended, friend. You try anyway. Good.") }, new[] { new Line("Ënnuvaal has few friends. You make it look easy.", "Time has few friends. You make it look easy."), new Line("Your friends follow you deeper each loop, ämïr. Few would. Sëiä.", "Your friends follow you deeper each loop, friend. Few would. So it is."), new Line("Deep here, even the planet's children are wary, ämïr. Be gentle.", "Deep here, even the planet's children are wary, friend. Be gentle.") }, new[] { new Line("Säalun's children still will not be befriended, ämïr. Do not take it personally.", "The moon's children still will not be befriended, friend. Do not take it personally."), new Line("He has no friends on Säalun, ämïr. Only servants. Sëiä.", "He has no friends on the moon, friend. Only servants. So it is."), new Line("Bring your friends to Säalun, ämïr. He fears what he does not understand.", "Bring your friends to the moon, friend. He fears what he does not understand.") } } },
            { "CaptainBody", new[] { new[] { new Line("A captain goes down with the ship. You keep coming back up. Sëiä.", "A captain goes down with the ship. You keep coming back up. So it is."), new Line("The ship is gone. The captain remains. Säethïr. Sëiä.", "The ship is gone. The captain remains. Again. So it is."), new Line("New loop, vöranth. Same orbit, same orders.", "New loop, captain. Same orbit, same orders.") }, new[] { new Line("Another sortie, vöranth. The beacons fall where they always fall.", "Another sortie, captain. The beacons fall where they always fall."), new Line("Säethïr, vöranth. Orbit is patient. So are you. Sëiä.", "Again, captain. Orbit is patient. So are you. So it is."), new Line("A captain without a crew still gives orders. Ënnuvaal listens.", "A captain without a crew still gives orders. Time listens.") }, new[] { new Line("The stars remember your ship, vöranth. So does Ënnuvaal.", "The stars remember your ship, captain. So does time."), new Line("Deeper, vöranth. The beacons take longer to fall this far down. Sëiä.", "Deeper, captain. The beacons take longer to fall this far down. So it is."), new Line("Every loop, your strikes land closer, vöranth. Ūrthaal flinches.", "Every loop, your strikes land closer, captain. The planet flinches.") }, new[] { new Line("Säalun pulled your ship down, vöranth. You keep climbing to meet it.", "The moon pulled your ship down, captain. You keep climbing to meet it."), new Line("Säalun again. Call down everything, vöranth. Sëiä.", "The moon again. Call down everything, captain. So it is."), new Line("Your orders still do not reach Säalun, vöranth. You do.", "Your orders still do not reach the moon, captain. You do.") } } },
            { "Executioner2Body", new[] { new[] { new Line("Säethïr, and hungrier. Ënnuvaal counts your kills too. Sëiä.", "Again, and hungrier. Time counts your kills too. So it is."), new Line("Säethïr. The creatures flee before you arrive.", "Again. The creatures flee before you arrive."), new Line("New loop, empty charges. Your weapon is already hungry, vëshaal.", "New loop, empty charges. Your weapon is already hungry, traveler.") }, new[] { new Line("Your weapon remembers every soul. Ënnuvaal remembers the rest. Sëiä.", "Your weapon remembers every soul. Time remembers the rest. So it is."), new Line("Ënnuvaal keeps no count of the dead. You do.", "Time keeps no count of the dead. You do."), new Line("Each loop, Ūrthaal sends fewer to meet you. They learn.", "Each loop, the planet sends fewer to meet you. They learn.") }, new[] { new Line("Säethïr. Your weapon grows heavier, but you carry it lighter. Sëiä.", "Again. Your weapon grows heavier, but you carry it lighter. So it is."), new Line("The deeper you go, the louder your weapon hums, vëshaal.", "The deeper you go, the louder your weapon hums, traveler."), new Line("Ūrthaal goes quiet when you pass, säethïr. Your weapon still prefers it loud.", "The planet goes quiet when you pass, again. Your weapon still prefers it loud.") }, new[] { new Line("Säalun's guardians return each loop. Your weapon is glad. Sëiä.", "The moon's guardians return each loop. Your weapon is glad. So it is."), new Line("He sentences many on Säalun, vëshaal. Today, you sentence him.", "He sentences many on the moon, traveler. Today, you sentence him."), new Line("Säalun again. Feed it well, vëshaal.", "The moon again. Feed it well, traveler.") } } },
            { "RocketSurvivorBody", new[] { new[] { new Line("Boom. Säethïr. Ënnuvaal is getting used to you. Barely. Sëiä.", "Boom. Again. Time is getting used to you. Barely. So it is."), new Line("Back, säethïr. My ears never recovered from last time.", "Back again. My ears never recovered from last time."), new Line("New loop, full payload. My shelves are already shaking. Sëiä.", "New loop, full payload. My shelves are already shaking. So it is.") }, new[] { new Line("Another loop, another crater. The planet is running out of ground. Sëiä.", "Another loop, another crater. The planet is running out of ground. So it is."), new Line("Ënnuvaal covers its ears when you visit.", "Time covers its ears when you visit."), new Line("Säethïr. Ūrthaal has more craters than stories now. Sëiä.", "Again. The planet has more craters than stories now. So it is.") }, new[] { new Line("One more boom. Then another. Then Ënnuvaal stops counting.", "One more boom. Then another. Then time stops counting."), new Line("Deeper, and louder. The planet's heart skips when you fire, vëshaal.", "Deeper, and louder. The planet's heart skips when you fire, traveler."), new Line("You do not knock, vëshaal. You arrive. Sëiä.", "You do not knock, traveler. You arrive. So it is.") }, new[] { new Line("Säalun again. Bring the big one, vëshaal. Sëiä.", "The moon again. Bring the big one, traveler. So it is."), new Line("He was not impressed last loop, vëshaal. Try louder.", "He was not impressed last loop, traveler. Try louder."), new Line("Säalun has walls. You have rockets. Ënnuvaal knows how this ends.", "The moon has walls. You have rockets. Time knows how this ends.") } } },
            { "HereticBody", new[] { new[] { new Line("Kur-skan, säethïr. Heresy loops too. Sëiä.", "Kur-skan, again. Heresy loops too. So it is."), new Line("Visions, hooks, strides, essence. Säethïr, Kur-skan. Sëiä.", "Visions, hooks, strides, essence. Again, Kur-skan. So it is."), new Line("Ūrthaal still does not know what to make of you, Kur-skan.", "The planet still does not know what to make of you, Kur-skan.") }, new[] { new Line("Kur-skan. Säalun's pieces fit you better each loop. Sëiä.", "Kur-skan. The moon's pieces fit you better each loop. So it is."), new Line("Every heresy began as a question, Kur-skan. Ënnuvaal still asks yours.", "Every heresy began as a question, Kur-skan. Time still asks yours."), new Line("Säethïr. He calls you a thief. I call you a collector.", "Again. He calls you a thief. I call you a collector.") }, new[] { new Line("Deeper, Kur-skan. Your heresies hum like they know the way. Sëiä.", "Deeper, Kur-skan. Your heresies hum like they know the way. So it is."), new Line("Four stolen things, one stubborn will. Ënnuvaal respects the will.", "Four stolen things, one stubborn will. Time respects the will."), new Line("You fly where no feathered thing should, Kur-skan. Ënnuvaal watches you climb.", "You fly where no feathered thing should, Kur-skan. Time watches you climb.") }, new[] { new Line("Säalun still wants its pieces back. You keep flying away with them.", "The moon still wants its pieces back. You keep flying away with them."), new Line("Back to Säalun, Kur-skan. He has not forgiven you. Sëiä.", "Back to the moon, Kur-skan. He has not forgiven you. So it is."), new Line("Show him his heresies, Kur-skan. Let Säalun see what they became.", "Show him his heresies, Kur-skan. Let the moon see what they became.") } } },
            { "RailgunnerBody", new[] { new[] { new Line("You aimed past Säalun and hit the beginning, säethïr. Ënnuvaal is impressed.", "You aimed past the moon and hit the beginning again. Time is impressed."), new Line("Your scope found the start, säethïr. Fire, vëshaal. Sëiä.", "Your scope found the start again. Fire, traveler. So it is."), new Line("New loop. Zero your vëstraal, vëshaal.", "New loop. Zero your scope, traveler.") }, new[] { new Line("You never miss. Ënnuvaal misses you, a little.", "You never miss. Time misses you, a little."), new Line("Säethïr. Ūrthaal has nowhere left to hide from your vëstraal.", "Again. The planet has nowhere left to hide from your scope."), new Line("Ënnuvaal moves slowly enough for you to hit it. Do not try. Sëiä.", "Time moves slowly enough for you to hit it. Do not try. So it is.") }, new[] { new Line("You see so far ahead, vëshaal. You never look back.", "You see so far ahead, traveler. You never look back."), new Line("Deeper, and still every shot lands. The creatures have stopped peeking. Sëiä.", "Deeper, and still every shot lands. The creatures have stopped peeking. So it is."), new Line("Through your vëstraal, Ūrthaal looks small. It is not, vëshaal.", "Through your scope, the planet looks small. It is not, traveler.") }, new[] { new Line("Säalun is far, säethïr. Still not too far for you.", "The moon is far, again. Still not too far for you."), new Line("He is a large target, vëshaal. Do not let that make you careless. Sëiä.", "He is a large target, traveler. Do not let that make you careless. So it is."), new Line("Line up Säalun in your vëstraal. Breathe out. Sëiä.", "Line up the moon in your scope. Breathe out. So it is.") } } },
            { "VoidSurvivorBody", new[] { new[] { new Line("Säethïr. Nūllaveth wanted you back. You came here instead. Sëiä.", "Again. The Void wanted you back. You came here instead. So it is."), new Line("Every loop, Nūllaveth pulls harder. Every loop, you stay. Sëiä.", "Every loop, The Void pulls harder. Every loop, you stay. So it is."), new Line("New loop. Nūllaveth still whispers. You still choose.", "New loop. The Void still whispers. You still choose.") }, new[] { new Line("Säethïr. Half of you wants Nūllaveth. The other half came to me.", "Again. Half of you wants The Void. The other half came to me."), new Line("Nūllaveth sings to you each loop. Each loop, you hum a different tune. Sëiä.", "The Void sings to you each loop. Each loop, you hum a different tune. So it is."), new Line("Säethïr. You are more yourself than the last time. Good.", "Again. You are more yourself than the last time. Good.") }, new[] { new Line("Ënnuvaal and Nūllaveth both want you. Choose neither.", "Time and The Void both want you. Choose neither."), new Line("Deeper, and Nūllaveth reaches for you, vëshaal. Do not reach back. Sëiä.", "Deeper, and The Void reaches for you, traveler. Do not reach back. So it is."), new Line("You were a soldier before Nūllaveth. Remember that, vëshaal.", "You were a soldier before The Void. Remember that, traveler.") }, new[] { new Line("Säalun sits close to Nūllaveth, säethïr. You will feel it again.", "The moon sits close to The Void, again. You will feel it again."), new Line("He fears Nūllaveth, vëshaal. He does not know what you are. Sëiä.", "He fears The Void, traveler. He does not know what you are. So it is."), new Line("Säalun again. Hold on to yourself there.", "The moon again. Hold on to yourself there.") } } },
            { "SeekerBody", new[] { new[] { new Line("Seeker, säethïr. The answer was a circle all along. Sëiä.", "Seeker, again. The answer was a circle all along. So it is."), new Line("Säethïr, seeker. Each turn, you ask better questions. Sëiä.", "Again, seeker. Each turn, you ask better questions. So it is."), new Line("Säethïr, ësyrën. The question changes. The seeker does not. Sëiä.", "Again, seeker. The question changes. The seeker does not. So it is.") }, new[] { new Line("The circle turns, ësyrën, and you sit at its center. Calm. Good.", "The circle turns, seeker, and you sit at its center. Calm. Good."), new Line("Ënnuvaal answers in circles. You have learned to listen.", "Time answers in circles. You have learned to listen."), new Line("Your chakras open faster each loop, ësyrën. Sëiä.", "Your chakras open faster each loop, seeker. So it is.") }, new[] { new Line("Your Dhäl narrows each loop, ësyrën. That is not a bad thing.", "Your path narrows each loop, seeker. That is not a bad thing."), new Line("Deep enough to hear your own breath, ësyrën. Keep it steady. Sëiä.", "Deep enough to hear your own breath, seeker. Keep it steady. So it is."), new Line("Some answers are only found by walking past them, ësyrën.", "Some answers are only found by walking past them, seeker.") }, new[] { new Line("What you seek waits above, säethïr. It has not moved, ësyrën.", "What you seek waits above, again. It has not moved, seeker."), new Line("He never asked a question in his life, ësyrën. Ask him one. Sëiä.", "He never asked a question in his life, seeker. Ask him one. So it is."), new Line("Säalun again. Seek calmly, ësyrën.", "The moon again. Seek calmly, seeker.") } } },
            { "LunarDragonBody", new[] { new[] { new Line("Säethïr, väzhrak. You circle like Säalun circles. Sëiä.", "Again, dragon. You circle like the moon circles. So it is."), new Line("Säethïr. Your wings know this road now, ämïr.", "Again. Your wings know this road now, friend."), new Line("Another turn, väzhrak. The sky remembers your shadow. Sëiä.", "Another turn, dragon. The sky remembers your shadow. So it is.") }, new[] { new Line("Ënnuvaal is long, väzhrak. Dragons are longer. Sëiä.", "Time is long, dragon. Dragons are longer. So it is."), new Line("You understand me, and still you come back to listen. Kind, väzhrak.", "You understand me, and still you come back to listen. Kind, dragon."), new Line("Lïessaë favors wings, ämïr. Spend her wisely.", "Fortune favors wings, friend. Spend her wisely.") }, new[] { new Line("Your fire burns hotter each loop, väzhrak. Mind the shop. Sëiä.", "Your fire burns hotter each loop, dragon. Mind the shop. So it is."), new Line("Deep, väzhrak. Even dragons tire. Rest a moment here.", "Deep, dragon. Even dragons tire. Rest a moment here."), new Line("Ūrthaal fears your shadow now, ämïr. Sëiä.", "The planet fears your shadow now, friend. So it is.") }, new[] { new Line("Säalun calls you home, väzhrak. He calls you something else. Sëiä.", "The moon calls you home, dragon. He calls you something else. So it is."), new Line("He will speak to you, väzhrak. You will understand him too. That is worse.", "He will speak to you, dragon. You will understand him too. That is worse."), new Line("Säalun again. Fly high, väzhrak. Higher than his chains.", "The moon again. Fly high, dragon. Higher than his chains.") } } },
            { "FalseSonBody", new[] { new[] { new Line("Säethïr, son. Khöraan remembers every Dhäl you walk. Sëiä.", "Again, son. Stone remembers every path you walk. So it is."), new Line("Säethïr. Ǽurëlith gave you life once. It keeps giving. Sëiä.", "Again. Gold gave you life once. It keeps giving. So it is."), new Line("New loop, son. Same khöraan, heavier heart.", "New loop, son. Same stone, heavier heart.") }, new[] { new Line("Another loop, another scar burned into Ūrthaal. It has stopped counting.", "Another loop, another scar burned into the planet. It has stopped counting."), new Line("Säethïr, son. Khöraan and Ǽurëlith are still learning to share you. Sëiä.", "Again, son. Stone and gold are still learning to share you. So it is."), new Line("Ënnuvaal has watched many sons. Few walked this far from home.", "Time has watched many sons. Few walked this far from home.") }, new[] { new Line("Your light burns, son. Ǽurëlith never meant it only to destroy.", "Your light burns, son. Gold never meant it only to destroy."), new Line("Deeper, son. The devoted who carved you would be proud. Or afraid. Sëiä.", "Deeper, son. The devoted who carved you would be proud. Or afraid. So it is."), new Line("Stone does not tire, son. But it remembers. Sëiä.", "Stone does not tire, son. But it remembers. So it is.") }, new[] { new Line("The one whose rage you carry waits on Säalun, säethïr. Give it back again.", "The one whose rage you carry waits on the moon, again. Give it back again."), new Line("He gave you rage, son. Show him what you made of it. Sëiä.", "He gave you rage, son. Show him what you made of it. So it is."), new Line("Säalun again, son. He is still angry. You do not have to be.", "The moon again, son. He is still angry. You do not have to be.") } } },
            { "ChefBody", new[] { new[] { new Line("Another course. Ënnuvaal always has room for seconds. Sëiä.", "Another course. Time always has room for seconds. So it is."), new Line("The menu changes. The chef does not. Sëiä.", "The menu changes. The chef does not. So it is."), new Line("The kitchen reopens, brävel. Ëarvun, as always.", "The kitchen reopens, cook. Early, as always.") }, new[] { new Line("Säethïr. Keep the stove warm, cook. Ënnuvaal is hungry.", "Again. Keep the stove warm, cook. Time is hungry."), new Line("Säethïr, brävel. The same recipes, fresher hands. Sëiä.", "Again, cook. The same recipes, fresher hands. So it is."), new Line("Ënnuvaal tastes everything eventually. Make yours worth it.", "Time tastes everything eventually. Make yours worth it.") }, new[] { new Line("Ūrthaal is a kitchen, brävel. You are a very busy cook.", "The planet is a kitchen, cook. You are a very busy cook."), new Line("Deeper, and the ingredients grow stranger, brävel. Season boldly. Sëiä.", "Deeper, and the ingredients grow stranger, cook. Season boldly. So it is."), new Line("Slow cooking, brävel. Ënnuvaal's favorite kind.", "Slow cooking, cook. Time's favorite kind.") }, new[] { new Line("Säalun again, brävel. He still has not eaten.", "The moon again, cook. He still has not eaten."), new Line("Cook for him, brävel. Anger is only hunger with a hammer. Sëiä.", "Cook for him, cook. Anger is only hunger with a hammer. So it is."), new Line("Last course of the loop, brävel. Make it hot.", "Last course of the loop, cook. Make it hot.") } } },
            { "DroneTechBody", new[] { new[] { new Line("Säethïr, operator. Your flock grows with every turn. Sëiä.", "Again, operator. Your flock grows with every turn. So it is."), new Line("Your drones know the route now. So do you. Sëiä.", "Your drones know the route now. So do you. So it is."), new Line("Säethïr. Even machines tire of circles. Not yours.", "Again. Even machines tire of circles. Not yours.") }, new[] { new Line("Säethïr. Your fïlliän sing in harmony now. Sëiä.", "Again. Your flock sings in harmony now. So it is."), new Line("Ënnuvaal commands nothing, operator. You command everything.", "Time commands nothing, operator. You command everything."), new Line("The Rüstaal whisper about you. They are not sure what to think.", "The metal ones whisper about you. They are not sure what to think.") }, new[] { new Line("Deeper, and your fïlliän fly without being told. Sëiä.", "Deeper, and your flock flies without being told. So it is."), new Line("The Rüstaal were made to obey. Yours chose to. There is a difference.", "The metal ones were made to obey. Yours chose to. There is a difference."), new Line("Ūrthaal's sky is crowded with your fïlliän, operator.", "The planet's sky is crowded with your flock, operator.") }, new[] { new Line("Säalun has machines of its own, säethïr. They still will not answer to you.", "The moon has machines of its own, again. They still will not answer to you."), new Line("Take your fïlliän to Säalun. Show him what loyalty looks like. Sëiä.", "Take your flock to the moon. Show him what loyalty looks like. So it is."), new Line("Säalun again, operator. Keep your flock close.", "The moon again, operator. Keep your flock close.") } } },
            { "DrifterBody", new[] { new[] { new Line("Säethïr, drifter. You carry the past in your bag. Ënnuvaal carries the rest. Sëiä.", "Again, drifter. You carry the past in your bag. Time carries the rest. So it is."), new Line("More scraps, more stories. Your bag never empties. Sëiä.", "More scraps, more stories. Your bag never empties. So it is."), new Line("Säethïr, drifter. Some things are worth carrying twice.", "Again, drifter. Some things are worth carrying twice.") }, new[] { new Line("Säethïr. Your bag holds more loops than Ënnuvaal does. Sëiä.", "Again. Your bag holds more loops than time does. So it is."), new Line("Everything you carry was once thrown away, drifter. Even Ënnuvaal.", "Everything you carry was once thrown away, drifter. Even time."), new Line("Some scraps are memories. Keep those, vëshaal.", "Some scraps are memories. Keep those, traveler.") }, new[] { new Line("Deeper, and the scraps grow stranger, drifter. Keep the strange ones. Sëiä.", "Deeper, and the scraps grow stranger, drifter. Keep the strange ones. So it is."), new Line("You drift, but you never get lost. Ënnuvaal is jealous.", "You drift, but you never get lost. Time is jealous."), new Line("A full bag is heavy, drifter. An empty one is heavier. Sëiä.", "A full bag is heavy, drifter. An empty one is heavier. So it is.") }, new[] { new Line("Säalun still holds the best scraps, säethïr. And the same old guard.", "The moon still holds the best scraps, again. And the same old guard."), new Line("He throws nothing away on Säalun, drifter. He only hoards. Sëiä.", "He throws nothing away on the moon, drifter. He only hoards. So it is."), new Line("Säalun again. Leave room in your bag, drifter.", "The moon again. Leave room in your bag, drifter.") } } },
            { "Enforcer2Body", new[] { new[] { new Line("Back, säethïr, shield raised. Ënnuvaal has not broken through yet. Sëiä.", "Back again, shield raised. Time has not broken through yet. So it is."), new Line("Shield up, säethïr. Some habits never break. Good. Sëiä.", "Shield up, again. Some habits never break. Good. So it is."), new Line("New loop, same ärvaal. Still standing, vëshaal.", "New loop, same shield. Still standing, traveler.") }, new[] { new Line("Säethïr. The planet hits harder. You hold harder.", "Again. The planet hits harder. You hold harder."), new Line("Säethïr. Your ärvaal has more stories than scratches. Sëiä.", "Again. Your shield has more stories than scratches. So it is."), new Line("Ënnuvaal strikes softly, but often. Hold, vëshaal.", "Time strikes softly, but often. Hold, traveler.") }, new[] { new Line("No wall lasts forever. Yours is trying. Good, vëshaal.", "No wall lasts forever. Yours is trying. Good, traveler."), new Line("Deeper, and your ärvaal does not waver. Ūrthaal tries anyway. Sëiä.", "Deeper, and your shield does not waver. The planet tries anyway. So it is."), new Line("A shield is a promise, vëshaal. Keep it.", "A shield is a promise, traveler. Keep it.") }, new[] { new Line("Säalun tests every wall, säethïr. Yours held last time.", "The moon tests every wall, again. Yours held last time."), new Line("His hammer against your ärvaal. Ënnuvaal wants to see it again. Sëiä.", "His hammer against your shield. Time wants to see it again. So it is."), new Line("Säalun again. Hold, vëshaal.", "The moon again. Hold, traveler.") } } },
            { "AcolyteBody", new[] { new[] { new Line("Säethïr, faithful one. Devotion circles, like Ënnuvaal. Sëiä.", "Again, faithful one. Devotion circles, like time. So it is."), new Line("Your devotion did not waver last loop. Will it now? Sëiä.", "Your devotion did not waver last loop. Will it now? So it is."), new Line("Säethïr, faithful one. Prayers echo here.", "Again, faithful one. Prayers echo here.") }, new[] { new Line("Säethïr. Your faith grows quieter, and stronger. Sëiä.", "Again. Your faith grows quieter, and stronger. So it is."), new Line("Ënnuvaal does not answer prayers. It listens to them, faithful one.", "Time does not answer prayers. It listens to them, faithful one."), new Line("Every loop is a pilgrimage, faithful one. You walk it well. Sëiä.", "Every loop is a pilgrimage, faithful one. You walk it well. So it is.") }, new[] { new Line("Deeper, and your faith does not dim. Ūrthaal notices. Sëiä.", "Deeper, and your faith does not dim. The planet notices. So it is."), new Line("Doubt is a long Dhäl, faithful one. You walk it without stopping.", "Doubt is a long road, faithful one. You walk it without stopping."), new Line("Ënnuvaal tests devotion by repeating itself. You pass. Sëiä.", "Time tests devotion by repeating itself. You pass. So it is.") }, new[] { new Line("Säalun's gods still wait, säethïr. Still, do not pray to them.", "The moon's gods still wait, again. Still, do not pray to them."), new Line("He demands worship on Säalun, faithful one. Give him none. Sëiä.", "He demands worship on the moon, faithful one. Give him none. So it is."), new Line("Säalun again. Keep your faith close, faithful one.", "The moon again. Keep your faith close, faithful one.") } } },
        };

        /// <summary>
        /// Two entries. With Pick's rule the index can only repeat by being bumped by Range(1, 2),
        /// which is always 1. Consecutive calls on this table therefore alternate strictly between
        /// the two lines after the first choice.
        /// </summary>
        internal static readonly Line[] TalkStage1 = {
            new Line("Vëshaal. So early. The road has barely begun.", "Traveler. So early. The road has barely begun."),
            new Line("First steps. Ënnuvaal is patient with the young.", "First steps. Time is patient with the young."),
        };
        /// <summary>
        /// Two entries as well, so after the first pick they alternate strictly. Neither English
        /// line contains a void or pearl word, so both render without highlights when translated.
        /// </summary>
        internal static readonly Line[] TalkStage23 =
        {
            new Line("Deeper now. The planet notices you, vëshaal.", "Deeper now. The planet notices you, traveler."),
            new Line("Halfway to somewhere. Ënnuvaal does not say where.", "Halfway to somewhere. Time does not say where."),
        };
        /// <summary>
        /// Two lines, alternating after the first pick. In the tongue, "Säalun" is not matched by
        /// the void pattern, so only the wavering applies to it.
        /// </summary>
        internal static readonly Line[] TalkStage45 =
        {
            new Line("Säalun is close. He feels you coming. Sëiä.", "The moon is close. He feels you coming. So it is."),
            new Line("Few walk this far, vëshaal. Fewer walk back.", "Few walk this far, traveler. Fewer walk back."),
        };
        /// <summary>
        /// Three lines. After any pick, the next is one of the other two with equal chance, because
        /// the bump is Range(1, 3), giving 1 or 2.
        /// </summary>
        internal static readonly Line[] TalkLoop =
        {
            new Line("Säethïr. The river reached the sea, and came back as rain. Sëiä.", "Again. The river reached the sea, and came back as rain. So it is."),
            new Line("Round again, vëshaal. Ënnuvaal smiles at those who circle.", "Round again, traveler. Time smiles at those who circle."),
            new Line("You flow like water, vëshaal. I told you. Rivers return.", "You flow like water, traveler. I told you. Rivers return."),
        };

        /// <summary>
        /// LoreLine wrappers rather than bare Lines. Most pass only the Line. Later entries add a
        /// tag string as a second argument, and one passes null and true. Because Lore is a
        /// LoreLine[], not a Line[], it cannot go through Say or Pick directly and has no entry in
        /// lastPicked. The first element of each wrapper is an ordinary tongue and English pair.
        /// </summary>
        internal static readonly LoreLine[] Lore = new[]
        {
            new LoreLine(new Line("The Bulwark of the Weak shielded every frail thing. Ënnuvaal still mourns him. Sëiä.", "The Bulwark of the Weak shielded every frail thing. Time still mourns him. So it is.")),
            new LoreLine(new Line("One väarun trusted the teleporter. The other turned it off. Sëiä.", "One brother trusted the teleporter. The other turned it off. So it is.")),
            new LoreLine(new Line("The King of Nothing rules Säalun's glass and dust. Eons alone sharpen a grudge, vëshaal.", "The King of Nothing rules the moon's glass and dust. Eons alone sharpen a grudge, traveler.")),
            new LoreLine(new Line("She was given too much soul. Her makers feared her, and sealed her in Ǽurëlith. Sëiä.", "She was given too much soul. Her makers feared her, and sealed her in gold. So it is.")),
            new LoreLine(new Line("Nūllaveth does not conquer. It waits, and it swallows.", "The void does not conquer. It waits, and it swallows.")),
            new LoreLine(new Line("Wash a curse, keep a pearl. Lïessaë favors the patient.", "Wash a curse, keep a pearl. Fortune favors the patient.")),
            new LoreLine(new Line("The planet wears the scars of every ship that fell. Yours is not the first, vëshaal.", "The planet wears the scars of every ship that fell. Yours is not the first, traveler.")),
            new LoreLine(new Line("Two väarun shaped this world with their hands. Every creature you kill, one of them loved. Sëiä.", "Two brothers shaped this world with their hands. Every creature you kill, one of them loved. So it is.")),
            new LoreLine(new Line("They called their teleporters gates. Only one gate ever reached Säalun.", "They called their teleporters gates. Only one gate ever reached the moon.")),
            new LoreLine(new Line("The High Court raised the brightest minds among the stars. One wandered here. Ënnuvaal kept her a while. Sëiä.", "The High Court raised the brightest minds among the stars. One wandered here. Time kept her a while. So it is."), null, true),
            new LoreLine(new Line("Nūllaveth plants its seeds in your world. They sprout, vëshaal, and they pull.", "The void plants its seeds in your world. They sprout, traveler, and they pull."), "DLC1"),
            new LoreLine(new Line("Beneath the cells, a locus. Beneath the locus, something vast that waits. Sëiä.", "Beneath the cells, a locus. Beneath the locus, something vast that waits. So it is."), "DLC1"),
            new LoreLine(new Line("What Nūllaveth touches, it does not destroy. It keeps. Ask what it kept from your crew.", "What the void touches, it does not destroy. It keeps. Ask what it kept from your crew."), "DLC1"),
            new LoreLine(new Line("Its little riders cling to the living and steer them. Nūllaveth wastes nothing. Sëiä.", "Its little riders cling to the living and steer them. The void wastes nothing. So it is."), "DLC1"),
            new LoreLine(new Line("The Lëmuraa carved a son from khöraan. Ǽurëlith gave him life. Säalun gave him rage. Sëiä.", "The lizards carved a son from stone. Gold gave him life. The moon gave him rage. So it is."), "DLC2"),
            new LoreLine(new Line("The Rüstaal were chained once. Some seek a place beside you. Others obey a colder heart, vëshaal.", "The metal ones were chained once. Some seek a place beside you. Others obey a colder heart, traveler."), "DLC3"),
            new LoreLine(new Line("She who weighs life against Ënnuvaal was silenced in his paradise. Silence does not last. Sëiä.", "She who weighs life against time was silenced in his paradise. Silence does not last. So it is."), "DLC4"),
        };

        /// <summary>
        /// The only tables using the {v}…{/v} marker, and only in the tongue column. VoidColor
        /// lifts the marked word out, colours and links it, and wavers it when untranslated. The
        /// English has no markers but is still matched by Plain. "void-touched" matches "void"
        /// alone because the hyphen ends the word, so it shows as "Void-touched". "the void" shows
        /// as "The Void". In Essential, so it goes out with chatter off.
        /// </summary>
        internal static readonly Line[] PurifyHint = // when you carry void items
        {
            new Line("Some of you carry {v}nūllkaë{/v}. Ënnuvaal can loosen its grip.", "Some of you carry void-touched things. Time can loosen their grip."),
            new Line("{v}Nūllkaë{/v} in your pack, vëshaal. Scrap remembers the shape.", "Void-touched things in your pack, traveler. Scrap remembers the shape."),
            new Line("What the void took, Ënnuvaal can return. Bring me your {v}nūllkaë{/v}. Sëiä.", "What the void took, time can return. Bring me your void-touched things. So it is."),
        };

        /// <summary>
        /// Shares PurifyHint's second and third Line objects by reference, which only works because
        /// PurifyHint is declared above. Static field initialisers run in textual order, so moving
        /// this table higher would read a null PurifyHint and fail the type's initialisation. As a
        /// separate array it has its own lastPicked entry and is listed separately in Essential.
        /// </summary>
        internal static readonly Line[] PurifyHintSolo = // same, for a lone player
        {
            new Line("You carry {v}nūllkaë{/v}. Ënnuvaal can loosen its grip.", "You carry void-touched things. Time can loosen their grip."),
            PurifyHint[1],
            PurifyHint[2],
        };

        /// <summary>
        /// Three hints with no void or pearl words in either column. Unlike RockCarried and
        /// RockCarriedSolo these are not in Essential, so with chatter off they need a target
        /// player to be sent.
        /// </summary>
        internal static readonly Line[] RockHintLines =
        {
            new Line("Where the moment lies broken, the ground remembers a stone. Ënnuvaal buried it there. Sëiä.", "Where the moment lies broken, the ground remembers a stone. Time buried it there. So it is."),
            new Line("Before a moment is whole, it is fractured. Something waits in the cracks, vëshaal.", "Before a moment is whole, it is fractured. Something waits in the cracks, traveler."),
            new Line("Near the stone that ends all things, the earth keeps a smaller one. Dig, vëshaal. Sëiä.", "Near the stone that ends all things, the earth keeps a smaller one. Dig, traveler. So it is."),
        };

        /// <summary>
        /// In Essential. Its words "khöraan" and "stone" match neither part of the void pattern, so
        /// these lines render with only the general tongue wobble or plain italic English.
        /// </summary>
        internal static readonly Line[] RockCarried = // when one of you already carries it
        {
            new Line("One of you carries khöraan from the broken moment. I can wake what sleeps in it. Sëiä.", "One of you carries stone from the broken moment. I can wake what sleeps in it. So it is."),
            new Line("That stone among you, vëshaal. Ënnuvaal knows what it holds. Bring it to me.", "That stone among you, traveler. Time knows what it holds. Bring it to me."),
        };

        /// <summary>
        /// The single-player counterpart of RockCarried, with its own Line objects and none shared.
        /// It needs its own Essential entry because that check compares array references, not
        /// contents.
        /// </summary>
        internal static readonly Line[] RockCarriedSolo = // same, but there is no one to share it with
        {
            new Line("You carry khöraan from the broken moment. I can wake what sleeps in it. Sëiä.", "You carry stone from the broken moment. I can wake what sleeps in it. So it is."),
            new Line("That stone you carry, vëshaal. Ënnuvaal knows what it holds. Bring it to me.", "That stone you carry, traveler. Time knows what it holds. Bring it to me."),
        };

        /// <summary>
        /// Four entries, not essential. With four, a repeat is bumped by 1, 2 or 3. From a previous
        /// index of 3, a repeated 3 becomes 0, 1 or 2.
        /// </summary>
        internal static readonly Line[] MenuOpen =
        {
            new Line("Look, vëshaal. Ënnuvaal does not haggle.", "Look, traveler. Time does not haggle."),
            new Line("Choose slowly. My shelves are patient. Sëiä.", "Choose slowly. My shelves are patient. So it is."),
            new Line("Mmh. Let us see what you carry, vëshaal.", "Mmh. Let us see what you carry, traveler."),
            new Line("Everything here has waited for someone. Perhaps you. Sëiä.", "Everything here has waited for someone. Perhaps you. So it is."),
        };
        /// <summary>
        /// In Essential. Three lines. The words in the tongue column are not matched by the void
        /// pattern, so they only waver.
        /// </summary>
        internal static readonly Line[] RefineLines =
        {
            new Line("Three become one. Lïessaë shines. Sëiä.", "Three become one. Fortune shines. So it is."),
            new Line("Patience, pressed into light. Kaë.", "Patience, pressed into light. Given."),
            new Line("Ënnuvaal polishes what you bring.", "Time polishes what you bring."),
        };
        /// <summary>
        /// In Essential. Three lines, none with a void or pearl word in either column.
        /// </summary>
        internal static readonly Line[] RockLines =
        {
            new Line("Khärroth kaë. Lïessaë ūm. Sëiä.", "Stone given. Bloom taken. So it is."),
            new Line("Heavy khärroth. Light lïessaë. Both burdens.", "Heavy stone. Light bloom. Both are burdens."),
            new Line("He will know it. Sëiä.", "He will know it. So it is."),
        };
        /// <summary>
        /// A four-line array, separate from the three single Artificer fields above, so it has its
        /// own lastPicked memory. "Ïlun" and "The cold" carry no highlight.
        /// </summary>
        internal static readonly Line[] Artificer =
        {
            new Line("Lïraëth. Ënnuvaal lets go.", "Freed. Time lets go."),
            new Line("Frozen. Waiting. Ënnuvaal sees no difference.", "Frozen, or waiting. Time sees no difference."),
            new Line("Ïlun forgets. She won't.", "The cold forgets. She won't."),
            new Line("Still burning. Go, lïraëth.", "Still burning. Go, freed one."),
        };
        /// <summary>
        /// Three lines. Plain applies no pattern match here, so the English renders unhighlighted
        /// and the tongue only wavers.
        /// </summary>
        internal static readonly Line[] CauldronWhite =
        {
            new Line("Three mïnthar. One grävaal. Sëiä.", "Three small things. One greater thing. So it is."),
            new Line("Melt, säethïr. Become more.", "Melt it again. Become something more."),
            new Line("Little things, kaë. Better thing, ūm.", "Little things given. A better thing taken."),
        };
        /// <summary>
        /// Three lines, which after the first pick never repeat back to back.
        /// </summary>
        internal static readonly Line[] CauldronGreen = // five given for one greater thing
        {
            new Line("Five kaë. One ūm. Ënnuvaal approves.", "Five given. One taken. Time approves."),
            new Line("Much sacrificed. Grävaal earned. Sëiä.", "Much sacrificed. Something great earned. So it is."),
            new Line("Five fade. One burns brighter. Sëiä.", "Five fade away. One burns brighter. So it is."),
        };
        /// <summary>
        /// Two entries, so after the first pick calls alternate strictly.
        /// </summary>
        internal static readonly Line[] ConstructorUse =
        {
            new Line("Scrap kaë. Form ūm. Sëiä.", "Scrap given. A form taken. So it is."),
            new Line("Säethïr, it shapes. Sëiä.", "Again, it takes shape. So it is."),
        };
        /// <summary>
        /// Single-entry table: Range(0, 1) always gives 0, and the repeat branch in Pick is skipped
        /// because Length is not above 1. Pick still records 0 in lastPicked.
        /// </summary>
        internal static readonly Line[] ConstructorLunar = { new Line("Lunar grävaal. It knows you.", "A great lunar thing. It knows you.") };
        /// <summary>
        /// One entry, always chosen. It is its own array and so its own lastPicked key, even though
        /// the history has no effect.
        /// </summary>
        internal static readonly Line[] ConstructorTemp = { new Line("Brief. Ënnuvaal will take it back.", "Brief. Time will take it back.") };
        /// <summary>
        /// One entry, always chosen; no void or pearl word in it.
        /// </summary>
        internal static readonly Line[] ConstructorHex = { new Line("Hexed. Kaë with care. Sëiä.", "Hexed. Given with care. So it is.") };
        /// <summary>
        /// One entry. Both columns hold a void word: "Nūllaveth" is kept as written in the tongue.
        /// The English "The void" is rewritten "The Void", purple and wavering even when
        /// translated.
        /// </summary>
        internal static readonly Line[] ConstructorVoid = { new Line("Nūllaveth answers. Rarely.", "The void answers. Rarely.") };
        /// <summary>
        /// One entry, always chosen, not in Essential.
        /// </summary>
        internal static readonly Line[] ConstructorNone =
        {
            new Line("Nothing kaë. Nothing ūm. Sëiä.", "Nothing given. Nothing taken. So it is."),
        };
        /// <summary>
        /// Three warnings, each with a void word in both columns except the third. In the
        /// translated form "The void" becomes "The Void", and "Nūllaveth" stays as spelled. The
        /// match inside is always wavered while the surrounding English stays still.
        /// </summary>
        internal static readonly Line[] LensWarning =
        {
            new Line("Nūllaveth in your eyes. Not here, vëshaal.", "The void in your eyes. Not here, traveler."),
            new Line("Careful. Nūllaveth looks back. Sëiä.", "Careful. The void looks back. So it is."),
            new Line("Those eyes. Lower them, vëshaal.", "Those eyes. Lower them, traveler."),
        };
        /// <summary>
        /// Three lines with no void or pearl words.
        /// </summary>
        internal static readonly Line[] TricornLaugh =
        {
            new Line("Hm hm hm. A trophy? Of me? Sëiä.", "Heh heh heh. A trophy? Of me? So it is."),
            new Line("Ha. Ënnuvaal has seen braver hunters.", "Ha. Time has seen braver hunters."),
            new Line("Hm hm. Nice hat, vëshaal. Kaë nothing.", "Heh heh. Nice hat, traveler. It gets you nothing."),
        };
        /// <summary>
        /// Four lines. "Fortune" and "curse" carry no highlight, so the English renders plain.
        /// </summary>
        internal static readonly Line[] Bud =
        {
            new Line("Lunar mïnthar. Fair coin. Sëiä.", "A lunar trade. Fair coin. So it is."),
            new Line("Lïessaë of the moon. Handle carefully.", "Fortune of the moon. Handle carefully."),
            new Line("Coin kaë. Curse ūm. Sëiä.", "Coin given. Curse taken. So it is."),
            new Line("Every gift costs. Ënnuvaal knows.", "Every gift costs. Time knows."),
        };
        /// <summary>
        /// Three lines, not essential. With chatter off they are sent only to a target.
        /// </summary>
        internal static readonly Line[] Chef =
        {
            new Line("The cook returns. Eat, vëshaal. Ënnuvaal can wait.", "The cook is back. Eat, traveler. Time can wait."),
            new Line("Smoke and spice. Mïnthar of another kind. Sëiä.", "Smoke and spice. A trade of another kind. So it is."),
            new Line("His food is good. Do not tell him. Sëiä.", "His food is good. Don't tell him. So it is."),
        };
        /// <summary>
        /// Three lines with no highlighted words.
        /// </summary>
        internal static readonly Line[] MeridianParadox =
        {
            new Line("Two sons. One throne. Ënnuvaal ties itself in knots again. Sëiä.", "Two sons. One throne. Time ties itself in knots again. So it is."),
            new Line("You go to meet yourself, vëshaal. Ënnuvaal laughs.", "You go to meet yourself, traveler. Time laughs."),
            new Line("A son, fighting his own shadow. Ënnuvaal has seen stranger. Barely.", "A son, fighting his own shadow. Time has seen stranger. Barely."),
        };
        /// <summary>
        /// Two entries, so they alternate after the first pick. Each holds a void word in both
        /// columns. "the void" mid-sentence in the second English line is shown capitalised as "The
        /// Void".
        /// </summary>
        internal static readonly Line[] PromiseKept =
        {
            new Line("A promise, kept. Nūllaveth spits you back. Sëiä.", "A promise, kept. The void spits you back. So it is."),
            new Line("Nūllaveth took you, and the promise took you back. Ënnuvaal is amused.", "The void took you, and the promise took you back. Time is amused."),
        };
        /// <summary>
        /// Three lines without highlighted words.
        /// </summary>
        internal static readonly Line[] Tickle =
        {
            new Line("Hm hm. That tickles, vëshaal.", "Heh heh. That tickles, traveler."),
            new Line("Tickles. Ënnuvaal has struck harder.", "It tickles. Time has struck harder."),
            new Line("Ha. A feather. Again? Sëiä.", "Ha. A feather. Again? So it is."),
        };
        /// <summary>
        /// Three entries whose first Line object is also used by VoidLostSolo. Changing it here
        /// changes both tables.
        /// </summary>
        internal static readonly Line[] VoidLost =
        {
            new Line("Nūllaveth ūm. Sëiä.", "The void takes. So it is."),
            new Line("Lost. Nūllaveth keeps what it takes. Out.", "Lost. The void keeps what it takes. Out."),
            new Line("Ënnuvaal forgets them already. Go.", "Time has already forgotten them. Go."),
        };
        /// <summary>
        /// Reuses VoidLost[0] by reference. It therefore relies on VoidLost being declared above,
        /// since static initialisers run top to bottom. The second and third lines drop the parting
        /// word and speak to one player. As its own array it keeps a separate no-repeat memory from
        /// VoidLost.
        /// </summary>
        internal static readonly Line[] VoidLostSolo =
        {
            VoidLost[0],
            new Line("Lost. Nūllaveth keeps what it takes.", "Lost. The void keeps what it takes."),
            new Line("Ënnuvaal forgets you already.", "Time has already forgotten you."),
        };
        /// <summary>
        /// Three lines. "The door" and "the moon" in English carry no highlight.
        /// </summary>
        internal static readonly Line[] Commencement =
        {
            new Line("The brother waits above. Väelith opens.", "The brother waits above. The door opens."),
            new Line("Hatred on a throne. Go, vëshaal. Sëiä.", "Hatred sits on a throne. Go, traveler. So it is."),
            new Line("Ënnuvaal bends toward the moon. He is waiting.", "Time bends toward the moon. He is waiting."),
        };
        /// <summary>
        /// Three lines, not in Essential.
        /// </summary>
        internal static readonly Line[] Farewell =
        {
            new Line("Go well, vëshaal. Sëiä.", "Go well, traveler. So it is."),
            new Line("Ënnuvaal walks with you. Until again.", "Time walks with you. Until we meet again."),
            new Line("Leave, then. Väelith remembers you.", "Leave, then. The door remembers you."),
        };
        /// <summary>
        /// Five lines. A repeat of index 4 is bumped by 1 to 4, giving 0, 1, 2 or 3 with equal
        /// chance.
        /// </summary>
        internal static readonly Line[] Kick =
        {
            new Line("Hëh. Ënnuvaal laughs. Out.", "Heh. Even time laughs. Out you go."),
            new Line("Vëshaal... out. Ënnuvaal will wait for you.", "Traveler... out. Time will wait for you."),
            new Line("Strike again. Ënnuvaal forgets it already.", "Strike again. Time has already forgotten it."),
            new Line("Mmh. A moment's storm. Ënnuvaal passes it. Sëiä.", "Mmh. A storm for a moment. Time lets it pass. So it is."),
            new Line("Mmh? Vëshaal... thäl? Ënnuvaal blinked. Nothing.", "Mmh? Traveler... did something touch me? Time blinked. Nothing."),
        };
        /// <summary>
        /// Three lines with no pattern matches.
        /// </summary>
        internal static readonly Line[] Hallowed =
        {
            new Line("Hallowed ground. Tread soft. Sëiä.", "Hallowed ground. Tread softly. So it is."),
            new Line("Ōrunvaal tests. Few pass.", "The trials test you. Few pass."),
            new Line("Vëshaal. Prove it.", "Traveler. Prove yourself."),
        };
        /// <summary>
        /// Three lines. The tongue column uses "Ǽurëlith", which is not in the void pattern and
        /// only wavers.
        /// </summary>
        internal static readonly Line[] Gilded =
        {
            new Line("Ǽurëlith sleeps there. It wakes.", "Gold sleeps there. It wakes when you arrive."),
            new Line("Ǽurëlith. Guarded. Sëiä.", "Gold. Guarded. So it is."),
            new Line("Ǽurëlith walls. Old fury. Sëiä.", "Walls of gold. An old fury. So it is."),
        };
        /// <summary>
        /// Three lines. Only the first has a void word. "Nūllaveth" matches in the tongue and "The
        /// void" in the English, shown as "The Void".
        /// </summary>
        internal static readonly Line[] VoidFields =
        {
            new Line("Nūllaveth. Nothing. Everything.", "The void. Nothing. Everything."),
            new Line("Cells open. Few close them. Sëiä.", "The cells open. Few close them. So it is."),
            new Line("Lose yourself. Find more. Sëiä.", "Lose yourself there. Find more. So it is."),
        };
        /// <summary>
        /// Four lines. "Deeper into the void" matches as "the void" and is written "The Void",
        /// capitalised mid-sentence.
        /// </summary>
        internal static readonly Line[] VoidLocus =
        {
            new Line("Nūllaveth deeper. It hungers. Sëiä.", "Deeper into the void. It hungers. So it is."),
            new Line("Sïgreth call. Answer carefully.", "The signals call. Answer them carefully."),
            new Line("Beyond, its kördhal. Vëshaal, beware.", "Beyond lies its heart. Traveler, beware."),
            new Line("What is ūm there... stays. Sëiä.", "What is taken there stays there. So it is."),
        };
        /// <summary>
        /// Three lines with no highlighted words.
        /// </summary>
        internal static readonly Line[] Altar =
        {
            new Line("Ärkhavol. Stone father watches. Sëiä.", "The altar. The stone father watches. So it is."),
            new Line("Sand remembers his shadow. Sëiä.", "The sand remembers his shadow. So it is."),
            new Line("Väelith green. First step.", "A green door. The first step."),
        };
        /// <summary>
        /// Three lines with no highlighted words.
        /// </summary>
        internal static readonly Line[] Colony =
        {
            new Line("Higher. Ënnuvaal thins. Sëiä.", "Higher. Time grows thin. So it is."),
            new Line("Vïrenthal. Roots above stone.", "The colony. Roots grow above the stone."),
            new Line("Väelith green, säethïr. Closer.", "A green door, again. Closer now."),
        };
        /// <summary>
        /// Three lines. "ǽurëlith" appears both capitalised and lowercase in the tongue; neither
        /// case is matched.
        /// </summary>
        internal static readonly Line[] Dieback =
        {
            new Line("Ǽurëlith leaves. Falling. Sëiä.", "Golden leaves. Falling. So it is."),
            new Line("Vïrenthal withers. Säethïr, yet higher.", "The colony withers. Again, yet higher."),
            new Line("Even ǽurëlith fades. He does not.", "Even gold fades. He does not."),
        };
        /// <summary>
        /// Three lines, the last of the tables. Like the rest, it is only a valid Pick key as long
        /// as this exact array instance is what callers pass.
        /// </summary>
        internal static readonly Line[] Meridian =
        {
            new Line("The son waits. Unloved. Sëiä.", "The son waits. Unloved. So it is."),
            new Line("Father's shadow. Son's fury. Väelith ends here.", "The father's shadow. The son's fury. The path ends here."),
            new Line("Two brothers. Hatred. Passion. One son. Sëiä.", "Two brothers. One's hatred, the other's passion. One son. So it is."),
        };

        /// <summary>
        /// Holds, per table, the index Pick returned last. Keys are array references, since arrays
        /// use reference equality. PurifyHint and PurifyHintSolo therefore keep separate memories
        /// even though they share two Line objects. It is private and only written by Pick, never
        /// cleared. So the memory persists across stages and runs while the class is loaded, with
        /// one entry per table ever picked from.
        /// </summary>
        static readonly Dictionary<Line[], int> lastPicked = new Dictionary<Line[], int>();

        /// <summary>
        /// True when at most one player controller exists. An empty instances list also counts as
        /// solo.
        /// </summary>
        internal static bool Solo
        {
            get { return PlayerCharacterMasterController.instances.Count <= 1; }
        }

        // a transmitter item from another mod, when the option allows, lets Newt's English come through
        static ItemDef Transmitter()
        {
            // The option is read before any catalog lookup. With it off the transmitter never
            // counts as a translator, even for a player holding it.
            if (!Plugin.TransmitterTranslates.Value)
            {
                return null;
            }
            // Looked up by name each call, with no caching. FindItemIndex gives ItemIndex.None
            // when no item has that name, and the next line turns that into null.
            ItemIndex idx = ItemCatalog.FindItemIndex("DEGENERATEITEMS_HEAVENTRANSMITTER_NAME");
            // Returns the ItemDef or null, so callers must null-check before reading counts or the
            // name token.
            return idx != ItemIndex.None ? ItemCatalog.GetItemDef(idx) : null;
        }

        // whether anyone present can translate, in which colour, and who to name for it:
        // green when the transmitter alone does it, violet when the void lens alone does, blue otherwise
        static bool AnyoneCanTranslate(out string color, out string source)
        {
            // Resolved once per call. Null keeps anyXmit false for every player, because the
            // inventory check below tests xmit first.
            ItemDef xmit = Transmitter();
            // Flags, not counts. Two players holding the lens, or two playing the same character,
            // still add only one to the totals below.
            bool anyVoid = false, anyXmit = false, anyHeretic = false, anyArtificer = false, anyCroco = false, anyChirr = false, anyFalseSon = false, anyDragon = false;
            // Every player controller is scanned, whether or not its body is alive. Items count
            // from the master's inventory even when there is no body.
            foreach (PlayerCharacterMasterController pc in PlayerCharacterMasterController.instances)
            {
                // Unity's overloaded bool check treats destroyed objects as false, so stale
                // controllers or masters are skipped.
                if (pc && pc.master)
                {
                    // The inventory may be missing. Each use below rechecks inv instead of
                    // returning early, so the body-name checks still run without one.
                    Inventory inv = pc.master.inventory;
                    // Any nonzero permanent count of the void lens is enough. It counts whatever
                    // body the holder plays.
                    if (inv && inv.GetItemCountPermanent(DLC1Content.Items.CritGlassesVoid) > 0)
                    {
                        anyVoid = true;
                    }
                    // xmit is tested first so a null ItemDef never reaches GetItemCountPermanent.
                    if (xmit && inv && inv.GetItemCountPermanent(xmit) > 0)
                    {
                        anyXmit = true;
                    }
                    // GetBody gives no body when the player has none spawned, for example while
                    // dead.
                    CharacterBody body = pc.master.GetBody();
                    // A missing body and a null catalog name both become "", which matches none of
                    // the name checks below. Only the inventory route into anyHeretic remains for
                    // such a player.
                    string bodyName = body ? (BodyCatalog.GetBodyName(body.bodyIndex) ?? "") : "";
                    // Two routes to the Heretic flag: a body name containing "Heretic" in any
                    // case, or an inventory holding all four heresies on any body. A Commando
                    // carrying the full set counts as Heretic here.
                    if (bodyName.IndexOf("Heretic", StringComparison.OrdinalIgnoreCase) >= 0 || HasAllHeresies(inv))
                    {
                        anyHeretic = true;
                    }
                    // Exact, case-sensitive string equality, so only the body named precisely
                    // "MageBody" counts.
                    if (bodyName == "MageBody")
                    {
                        anyArtificer = true;
                    }
                    // Exact match on the body name, like the Artificer check.
                    if (bodyName == "CrocoBody")
                    {
                        anyCroco = true;
                    }
                    // A substring test ignoring case, unlike its neighbours. Any body name
                    // containing "chirr" counts.
                    if (bodyName.IndexOf("Chirr", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        anyChirr = true;
                    }
                    // Exact name match.
                    if (bodyName == "FalseSonBody")
                    {
                        anyFalseSon = true;
                    }
                    // Exact name match; the last of the six character flags.
                    if (bodyName == "LunarDragonBody")
                    {
                        anyDragon = true;
                    }
                }
            }
            // The number of distinct understanding characters present, from 0 to 6.
            int special = (anyHeretic ? 1 : 0) + (anyArtificer ? 1 : 0) + (anyCroco ? 1 : 0) + (anyChirr ? 1 : 0) + (anyFalseSon ? 1 : 0) + (anyDragon ? 1 : 0);
            // Adds the two item flags, so total runs from 0 to 8. An Artificer plus someone else
            // holding the lens gives special 1 and total 2.
            int total = special + (anyVoid ? 1 : 0) + (anyXmit ? 1 : 0);
            // The transmitter colour needs it to be the only reason. A transmitter plus any
            // character or the lens makes total 2 and falls through to the last branch.
            if (total == 1 && anyXmit)
            {
                // Reached only with total exactly 1 and that one reason being the transmitter.
                color = "#8CFFC1";
            }
            else if (total == 1 && anyVoid)
            {
                // Reached only when the lens is the sole reason: no understanding character and no
                // transmitter.
                color = "#C9A6FF";
            }
            else
            {
                // Also taken when total is 0. The colour is then unused unless AlwaysTranslate is
                // on, which sets the same value anyway.
                color = "#AFC8FF";
            }
            // characters who understand him are named first; the items only when no such character is present
            List<string> names = new List<string>();
            // Characters take precedence: as soon as one understanding character is present, the
            // items are not named at all. An Artificer plus a lens holder gives source "Artificer"
            // alone.
            if (special > 0)
            {
                // Names go in this fixed order, not in player order. Heretic and Acrid present
                // together give "Heretic, Acrid".
                if (anyHeretic) { names.Add("Heretic"); }
                if (anyArtificer) { names.Add("Artificer"); }
                if (anyCroco) { names.Add("Acrid"); }
                if (anyChirr) { names.Add("Chirr"); }
                if (anyFalseSon) { names.Add("False Son"); }
                if (anyDragon) { names.Add("Lunar Dragon"); }
            }
            else
            {
                // Reached only when no understanding character is present. The item names come
                // from the language table in the current language rather than fixed English.
                if (anyVoid) { names.Add(RoR2.Language.GetString(DLC1Content.Items.CritGlassesVoid.nameToken)); }
                // anyXmit can only be true when xmit is non-null, so xmit.nameToken is never read
                // from null here.
                if (anyXmit) { names.Add(RoR2.Language.GetString(xmit.nameToken)); }
            }
            // Joined with ", ". With total 0 nothing was added and source is the empty string.
            source = string.Join(", ", names.ToArray());
            // The scan still runs in full, but this option discards its colour and names and
            // always reports that translation is available.
            if (Plugin.AlwaysTranslate.Value)
            {
                // always readable, and there is nobody to name
                color = "#AFC8FF";
                // Clearing the source means Send adds no bracketed credit, since it skips empty
                // sources.
                source = "";
                return true;
            }
            // Without the option, translation needs at least one reason. With total 0 the caller
            // gets false and shows the tongue.
            return total > 0;
        }

        /// <summary>
        /// Needs a nonzero permanent count of each of the four lunar replacement items. A missing
        /// or destroyed inventory fails the first check and returns false. AnyoneCanTranslate uses
        /// this so a player on any body holding the full set counts as Heretic.
        /// </summary>
        internal static bool HasAllHeresies(Inventory inv)
        {
            // all four heresies held at once
            return inv && inv.GetItemCountPermanent(RoR2.RoR2Content.Items.LunarPrimaryReplacement) > 0
                && inv.GetItemCountPermanent(RoR2.RoR2Content.Items.LunarSecondaryReplacement) > 0
                && inv.GetItemCountPermanent(RoR2.RoR2Content.Items.LunarUtilityReplacement) > 0
                && inv.GetItemCountPermanent(RoR2.RoR2Content.Items.LunarSpecialReplacement) > 0;
        }

        /// <summary>
        /// Returns an index into lines that, for an array of two or more, always differs from the
        /// one last returned for that same array. lines must not be empty; Say checks that before
        /// calling.
        /// </summary>
        static int Pick(Line[] lines)
        {
            // The int overload of UnityEngine.Random.Range excludes its upper bound, giving 0 to
            // Length − 1.
            int i = UnityEngine.Random.Range(0, lines.Length);
            // Filled by TryGetValue only when the table has been picked from before. A first pick
            // is never rerolled.
            int prev;
            // Only an actual repeat is moved. Non-repeating draws keep their plain random value.
            if (lines.Length > 1 && lastPicked.TryGetValue(lines, out prev) && i == prev)
            {
                // The bump is 1 to Length − 1, so the sum modulo Length can never land back on i.
                // With Length 3 and a repeated index 2, the bump of 1 or 2 gives 0 or 1. With
                // Length 2 the bump is always 1, which makes two-line tables alternate.
                i = (i + UnityEngine.Random.Range(1, lines.Length)) % lines.Length;
            }
            // Recorded for every table, including single-entry ones, so lastPicked gains an entry
            // even where it can never matter.
            lastPicked[lines] = i;
            return i;
        }

        // lines that still go out when chatter is turned off
        static bool Essential(Line[] lines)
        {
            // Reference comparisons. Only these exact arrays are essential; a new array holding
            // the same Line objects would be treated as chatter.
            return lines == PurifyHint || lines == PurifyHintSolo || lines == RockCarried || lines == RockCarriedSolo
                || lines == PearlLines || lines == PurifyLines || lines == RefineLines || lines == RockLines;
        }

        /// <summary>
        /// Chooses a line now and sends it immediately or after delay. A null target broadcasts to
        /// everyone; otherwise one player receives it. keep only affects the targeted message; the
        /// broadcast path ignores it. Exceptions are logged rather than thrown, so a failing line
        /// never breaks the calling code.
        /// </summary>
        internal static void Say(Line[] lines, float delay = 1.2f, NetworkUser target = null, bool keep = false)
        {
            // Covers the checks, the pick and an immediate send. The delayed callback runs later,
            // outside this try.
            try
            {
                // only the server speaks, only in the Bazaar; with chatter off, only targeted or essential lines go out
                if (!Plugin.NewtSpeaks.Value || lines == null || lines.Length == 0 || !NetworkServer.active || !NewtEvents.IsBazaar()
                    || (!Plugin.Chatter.Value && target == null && !Essential(lines)))
                {
                    // A target bypasses the chatter option; the speaker option, server and Bazaar
                    // checks apply to targeted lines as well.
                    return;
                }
                // The choice is fixed at call time. lastPicked advances even if the delayed send
                // is later dropped by the recheck.
                Line line = lines[Pick(lines)];
                // A zero or negative delay sends within this call, before Say returns.
                if (delay <= 0f)
                {
                    // Immediate path: Send runs inside this try, so its errors are logged here as
                    // well as in Send's own handlers.
                    Send(line, target, keep);
                    return;
                }
                // The callback rechecks server and Bazaar because the stage can change before it
                // fires; the speaker and chatter options are not rechecked. Translation and
                // colours are worked out inside Send, so they reflect who holds the items when the
                // line actually goes out, not when Say was called.
                Plugin.Delay(delay, () => { if (NetworkServer.active && NewtEvents.IsBazaar()) Send(line, target, keep); });
            }
            catch (Exception e)
            {
                // Logged and swallowed; the caller continues as if the line had been sent.
                Plugin.Log.LogError(e);
            }
        }

        /// <summary>
        /// Builds the final rich text for one Line and delivers it, either to one player or as a
        /// public broadcast. It is private, and Say is its only caller, directly or through the
        /// delayed callback.
        /// </summary>
        static void Send(Line line, NetworkUser target = null, bool keep = false)
        {
            string inkColor;
            string source;
            // Runs the full player scan for every line sent, so the result always matches the
            // current party.
            bool translating = AnyoneCanTranslate(out inkColor, out source);
            // Two layouts. Translated, the English is shown with waver off, so only void names
            // matched by Plain wobble and the rest stays still. Untranslated, the tongue gets
            // slightly wider letter spacing and waver on, so every letter outside the coloured
            // pearl words follows Waver's pattern.
            string inner = translating
                // the English in guillemets, in the translator's colour; otherwise his own tongue, spaced out
                ? "<color=" + inkColor + "><i>«" + VoidColor(line.English, false) + "»</i></color>"
                : "<color=#AFC8FF><i><cspace=0.08em>" + VoidColor(line.Tongue, true) + "</cspace></i></color>";
            // the translators are named only in the public broadcast
            if (translating && target == null && !string.IsNullOrEmpty(source))
            {
                // A smaller grey credit such as " [Artificer]" or " [Heretic, Acrid]" follows the
                // speech. It never appears under AlwaysTranslate, because that leaves source
                // empty.
                inner += " <size=80%><color=#9A9AA3>[" + source + "]</color></size>";
            }
            // The speaker label and the speech share one enlarged size wrapper. The label keeps
            // the default blue whatever colour the speech uses.
            string speech = "<size=120%><color=#AFC8FF>Newt:</color> " + inner + "</size>";
            // A targeted line never sets Speaking and never carries the translator credit.
            if (target != null)
            {
                // sent for one player only
                try
                {
                    // Addressed by the target's netId and sent to NetworkDestination.Clients. keep
                    // rides along unchanged.
                    new NewtChatMessage(target.netId, speech, keep).Send(NetworkDestination.Clients);
                    // Scans live bodies for the shopkeeper after the message is sent, so the
                    // marker follows the chat line.
                    foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                    {
                        // An ordinal prefix match, so instantiated names carrying Unity's
                        // "(Clone)" suffix still match.
                        if (body && body.name.StartsWith("ShopkeeperBody", StringComparison.Ordinal))
                        {
                            // Only the first matching body is signalled; the break stops the scan.
                            NewtFxMessage.Send(body.gameObject, 1); // mark Newt as the speaker
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // An error here is logged and the method still returns, so a failed targeted
                    // send never falls through into the broadcast.
                    Plugin.Log.LogError(e);
                }
                // The early return keeps a targeted line from also being broadcast.
                return;
            }
            // Speaking is true only while the broadcast call and shopkeeper scan run
            // synchronously. Anything reacting to chat in that window can read it to recognise
            // this message as his own.
            Speaking = true;
            try
            {
                // The finished rich text goes out as the baseToken of a SimpleChatMessage to every
                // player.
                Chat.SendBroadcastChat(new Chat.SimpleChatMessage { baseToken = speech });
                // The same shopkeeper marker as in the targeted path, sent after the broadcast.
                foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
                {
                    if (body && body.name.StartsWith("ShopkeeperBody", StringComparison.Ordinal))
                    {
                        // Signals only the first body whose name starts with the shopkeeper
                        // prefix.
                        NewtFxMessage.Send(body.gameObject, 1);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                // A failure is logged; the finally below still runs.
                Plugin.Log.LogError(e);
            }
            finally
            {
                // Reset in finally, so a throwing broadcast cannot leave Speaking stuck true for
                // later chat.
                Speaking = false;
            }
        }

        /// <summary>
        /// Matches "Nūllaveth", "Void" or "void" with an optional "The " or "the " before it, and
        /// "Pearl" or "pearl" in singular or plural with an optional "Irradiant ". The \b anchors
        /// are Unicode-aware, so "Avoid" and "voids" do not match. "void-touched" does match on
        /// "void", because the hyphen ends the word.
        /// </summary>
        static readonly Regex voidWord = new Regex(@"\b(Nūllaveth|(?:[Tt]he )?[Vv]oid|(?:Irradiant )?[Pp]earls?)\b");

        /// <summary>
        /// Used both for {v}-marked words in VoidColor and for void-name matches in Plain.
        /// </summary>
        const string VoidPurple = "#ED7FCD";
        /// <summary>
        /// Used only in Plain, for pearl matches.
        /// </summary>
        const string PearlYellow = "#FFEB04";

        // {v}...{/v} marks a void word: purple and linked, wavering when waver is set; the rest goes through Plain
        static string VoidColor(string text, bool waver)
        {
            // Splits text into {v}…{/v} markers and ordinary runs. Ordinary runs go to Plain; the
            // marked word is wrapped here.
            StringBuilder sb = new StringBuilder();
            // Index of the first character not yet written. Each loop pass moves it past one
            // marker or to the end.
            int pos = 0;
            // For "ab{v}cd{/v}ef": start is 2, end is 7, the word is "cd", and pos jumps to 11,
            // leaving "ef" for Plain on the next pass.
            while (pos < text.Length)
            {
                // An ordinal search, so the marker must be exactly "{v}" in lowercase.
                int start = text.IndexOf("{v}", pos, StringComparison.Ordinal);
                if (start < 0)
                {
                    // No further markers: the rest of the text goes to Plain and the loop ends.
                    sb.Append(Plain(text.Substring(pos), waver));
                    break;
                }
                // Searched from the opening marker onward, so a stray closing marker earlier in
                // the text is ignored.
                int end = text.IndexOf("{/v}", start, StringComparison.Ordinal);
                if (end < 0)
                {
                    // An unclosed marker runs to the end of the text, making the rest of it one
                    // marked word.
                    end = text.Length;
                }
                // Text between the previous position and the marker still gets Plain's pearl and
                // void matching.
                sb.Append(Plain(text.Substring(pos, start - pos), waver));
                // Skips the three characters of "{v}". The marked word never passes through Plain,
                // so no pattern matching applies inside it.
                string word = text.Substring(start + 3, end - start - 3);
                // Same purple and the same "newtvoid" link id as Plain's matches, so marked words
                // and matched names look and link alike. The word wavers only when waver is set.
                sb.Append("<color=").Append(VoidPurple).Append("><link=\"newtvoid\">")
                    .Append(waver ? Waver(word) : word).Append("</link></color>");
                // Skips the four characters of "{/v}". When the marker was unclosed, end equals
                // Length and the clamp keeps pos at Length, which ends the loop.
                pos = Math.Min(text.Length, end + 4);
            }
            return sb.ToString();
        }

        // void names and pearls in running text: pearls in yellow, void names purple, linked and wavering
        static string Plain(string text, bool waver)
        {
            // Walks the void pattern's matches left to right, rebuilding the text with each match
            // wrapped.
            StringBuilder sb = new StringBuilder();
            // Tracks the end of the last match so the untouched text in between can be copied.
            int pos = 0;
            // Regex matches do not overlap and come in order, so the before slices never overlap
            // either.
            foreach (Match m in voidWord.Matches(text))
            {
                // The raw text since the previous match. With no matches the loop does nothing and
                // all text goes out as the tail.
                string before = text.Substring(pos, m.Index - pos);
                // Only these raw slices are wavered, never generated tags. Waver would otherwise
                // wrap the tag letters and break the markup.
                sb.Append(waver ? Waver(before) : before);
                // "earl" separates pearl matches from void ones. The pearl is written as matched,
                // keeping its case and any "Irradiant", and never wavers.
                if (m.Value.IndexOf("earl", StringComparison.Ordinal) >= 0)
                {
                    sb.Append("<color=").Append(PearlYellow).Append(">").Append(m.Value).Append("</color>");
                }
                else
                {
                    // Void names are normalised. "Nūllaveth" is kept as written. A four-letter
                    // match such as "void" or "Void" becomes "Void". Anything longer, such as "the
                    // void" or "The void", becomes "The Void", so a mid-sentence "the void"
                    // reaches chat capitalised.
                    string name = m.Value.StartsWith("Nū", StringComparison.Ordinal)
                        ? m.Value : m.Value.Length <= 4 ? "Void" : "The Void";
                    // Void names always waver, even in translated English where the rest of the
                    // text stays still.
                    sb.Append("<color=").Append(VoidPurple).Append("><link=\"newtvoid\">")
                        .Append(Waver(name)).Append("</link></color>");
                }
                // The next slice starts just after this match.
                pos = m.Index + m.Length;
            }
            // Whatever follows the last match, or the whole text when nothing matched.
            string tail = text.Substring(pos);
            // The tail follows the same waver rule as the slices before matches.
            sb.Append(waver ? Waver(tail) : tail);
            // Returns rich text that is safe to wrap in further colour tags, since every tag it
            // opens is closed.
            return sb.ToString();
        }

        // a small vertical offset on two of every three letters
        static string Waver(string line)
        {
            // Wraps letters in their own voffset tags. The output is much longer than the input,
            // and each wobbled letter is a separate tag pair.
            StringBuilder sb = new StringBuilder();
            // Counts letters only. Spaces and punctuation do not advance the pattern, and each
            // call starts again at the first offset.
            int i = 0;
            // Iterates UTF-16 characters one by one.
            foreach (char c in line)
            {
                // char.IsLetter accepts accented letters such as ë and ä, so the tongue's
                // spellings get the same pattern as plain ASCII letters.
                if (char.IsLetter(c))
                {
                    // The cycle is up 0.06em, down 0.04em, then unchanged. For "Sëiä": S up, ë
                    // down, i unchanged, ä up.
                    float wobble = (i % 3) == 0 ? 0.06f : (i % 3) == 1 ? -0.04f : 0f;
                    // Advanced before the zero case is handled, so the unchanged letter still
                    // takes its place in the cycle.
                    i++;
                    // Every third letter has no offset and falls through to the plain append
                    // below.
                    if (wobble != 0f)
                    {
                        // Invariant culture keeps the decimal point as "." whatever the system
                        // locale. A comma, as some locales write it, would not be read as this
                        // offset.
                        sb.Append("<voffset=").Append(wobble.ToString(CultureInfo.InvariantCulture)).Append("em>")
                            .Append(c).Append("</voffset>");
                        // Skips the plain append so the wobbled letter is not written twice.
                        continue;
                    }
                }
                // Non-letters and every third letter are copied unchanged.
                sb.Append(c);
            }
            // Returns the wobbled text. Its tags never interleave with tags from the callers,
            // which only pass raw text in.
            return sb.ToString();
        }
    }
}
