/* Stand-in for the game's entity states (EntityStates, RoR2): EntityState, EntityStateMachine, Newt's
   SpawnState and KickFromShop, and the frozen Artificer's UnlockingMage with its onOpened event. */
using System;
using System.Runtime.CompilerServices;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace EntityStates
{
    // One state of an object's state machine.
    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;

        public GameObject gameObject => outer ? outer.gameObject : null;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() => fixedAge += Time.fixedDeltaTime;

        protected Animator GetModelAnimator()
        {
            ModelLocator locator = outer ? outer.GetComponent<ModelLocator>() : null;
            return locator && locator.modelTransform ? locator.modelTransform.GetComponent<Animator>() : null;
        }

        protected void PlayAnimation(string layerName, string stateName)
        {
            Animator animator = GetModelAnimator();
            int layer = animator ? animator.GetLayerIndex(layerName) : -1;
            if (layer >= 0) animator.Play(stateName, layer, 0f);
        }
    }

    // A state type kept by its name, as the game stores it on prefabs.
    public struct SerializableEntityStateType
    {
        private string _typeName;

        public SerializableEntityStateType(Type stateType) => _typeName = stateType?.AssemblyQualifiedName;

        public Type stateType => string.IsNullOrEmpty(_typeName) ? null : Type.GetType(_typeName);
    }
}

namespace EntityStates.NewtMonster
{
    public class SpawnState : EntityState
    {
        public static string spawnSoundString = "Play_newt_spawn";

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "Spawn");
            Util.PlaySound(spawnSoundString, gameObject);
        }
    }

    // Newt kicks the party out of his shop: he plays the kick, then the server opens the exit he carries, if any.
    public class KickFromShop : EntityState
    {
        public static float duration = 2f;
        public static string kickSoundString = "Play_newt_kick";
        private bool kicked;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "Kick");
            Util.PlaySound(kickSoundString, gameObject);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (kicked || fixedAge < duration) return;
            kicked = true;
            SceneExitController exit = gameObject ? gameObject.GetComponentInChildren<SceneExitController>(true) : null;
            if (NetworkServer.active && exit) exit.Begin();
            outer.SetNextStateToMain();
        }
    }
}

namespace EntityStates.LockedMage
{
    // The frozen Artificer ("LockedMage") breaking free: entering raises onOpened with whoever freed her,
    // and once the thaw is over the server removes the frozen figure.
    public class UnlockingMage : EntityState
    {
        public static event Action<Interactor> onOpened;
        public static float duration = 1f;
        public Interactor opener;

        public UnlockingMage(Interactor opener) => this.opener = opener;

        public override void OnEnter()
        {
            base.OnEnter();
            PlayAnimation("Body", "Unlocking");
            onOpened?.Invoke(opener);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= duration && NetworkServer.active && gameObject) NetworkServer.Destroy(gameObject);
        }
    }
}

namespace RoR2
{
    // Runs one EntityState at a time on its object.
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName = "";
        public EntityStates.SerializableEntityStateType mainStateType = new EntityStates.SerializableEntityStateType(typeof(EntityStates.EntityState));
        public EntityStates.EntityState state { get; private set; }

        public static EntityStateMachine FindByCustomName(GameObject gameObject, string customName)
        {
            foreach (EntityStateMachine machine in gameObject.GetComponents<EntityStateMachine>())
                if (machine.customName == customName) return machine;
            return null;
        }

        // The next state starts at once: the current one exits, the new one enters.
        public void SetNextState(EntityStates.EntityState newNextState)
        {
            state?.OnExit();
            state = newNextState;
            newNextState.outer = this;
            newNextState.OnEnter();
        }

        public void SetNextStateToMain() => SetNextState((EntityStates.EntityState)Activator.CreateInstance(mainStateType.stateType ?? typeof(EntityStates.EntityState)));

        private void Start()
        {
            if (state == null) SetNextStateToMain();
        }

        private void FixedUpdate() => state?.FixedUpdate();

        private void OnDestroy() => state?.OnExit();
    }
}
