/* Stand-in for the game (RoR2): EquipmentSlot (aiming and firing the tricorn, BossHunter) and the
   Indicator it shows on its target. */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace RoR2
{
    public class EquipmentSlot : NetworkBehaviour
    {
        private struct UserTargetInfo
        {
            public HurtBox hurtBox;
            public GameObject rootObject;
            public Transform transformToIndicateAt;

            public UserTargetInfo(HurtBox source)
            {
                hurtBox = source;
                rootObject = source && source.healthComponent ? source.healthComponent.gameObject : null;
                transformToIndicateAt = source ? source.transform : null;
            }
        }

        // What firing leaves behind, applied after the action.
        private class FireEquipmentResult
        {
            public EquipmentIndex equipmentIndexToTransformInto = EquipmentIndex.None;
        }

        private const float BossHunterConeAngle = 10f;
        private CharacterBody body;
        private UserTargetInfo currentTarget;
        private Indicator targetIndicator;
        private FireEquipmentResult fireResult;
        private float cooldownTimer;

        public CharacterBody characterBody => body ? body : (body = GetComponent<CharacterBody>());
        public EquipmentIndex equipmentIndex
            => characterBody && characterBody.inventory ? characterBody.inventory.currentEquipmentIndex : EquipmentIndex.None;

        private void Awake() => targetIndicator = new Indicator(gameObject, null);

        private void FixedUpdate()
        {
            cooldownTimer = Mathf.Max(0f, cooldownTimer - Time.fixedDeltaTime);
            UpdateTargets(equipmentIndex);
        }

        // Fires the held equipment once it has cooled down; true when it went off.
        public bool ExecuteIfReady()
        {
            EquipmentDef def = EquipmentCatalog.GetEquipmentDef(equipmentIndex);
            // This stub uses a single local cooldown timer. In the game, readiness comes from the
            // equipment's charges held in the inventory, and those charges recharge over the
            // cooldown.
            if (!def || cooldownTimer > 0f || !PerformEquipmentAction(def)) return false;
            cooldownTimer = def.cooldown;
            return true;
        }

        public bool PerformEquipmentAction(EquipmentDef equipmentDef)
        {
            fireResult = null;
            // Only the tricorn (BossHunter) does anything in this stub; any other equipment
            // returns false. In the game, each equipment performs its own action.
            bool fired = equipmentDef == DLC1Content.Equipment.BossHunter && FireBossHunter();
            Inventory inventory = characterBody ? characterBody.inventory : null;
            if (fired && fireResult != null && inventory && fireResult.equipmentIndexToTransformInto != EquipmentIndex.None)
                inventory.SetEquipmentIndex(fireResult.equipmentIndexToTransformInto);
            fireResult = null;
            return fired;
        }

        private void SetFireEquipmentResult(FireEquipmentResult result) => fireResult = result;

        private void InvalidateCurrentTarget()
        {
            currentTarget = default;
            targetIndicator.active = false;
        }

        // The tricorn aims at the boss nearest the crosshair, within a cone.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTargets(EquipmentIndex targetingEquipmentIndex)
        {
            InputBankTest input = characterBody ? characterBody.inputBank : null;
            if (targetingEquipmentIndex != DLC1Content.Equipment.BossHunter.equipmentIndex || !input)
            {
                InvalidateCurrentTarget();
                return;
            }
            Ray aim = input.GetAimRay();
            HurtBox best = null;
            float bestAngle = BossHunterConeAngle;
            foreach (CharacterBody candidate in CharacterBody.readOnlyInstancesList)
            {
                if (!candidate || candidate == characterBody || !candidate.isBoss || !candidate.mainHurtBox) continue;
                if (!candidate.healthComponent || !candidate.healthComponent.alive) continue;
                float angle = Vector3.Angle(aim.direction, candidate.corePosition - aim.origin);
                if (angle < bestAngle) { bestAngle = angle; best = candidate.mainHurtBox; }
            }
            if (!best)
            {
                InvalidateCurrentTarget();
                return;
            }
            currentTarget = new UserTargetInfo(best);
            targetIndicator.visualizerPrefab = Addressables.LoadAssetAsync<GameObject>(
                "RoR2/DLC1/BossHunter/BossHunterIndicator.prefab").WaitForCompletion();
            targetIndicator.targetTransform = currentTarget.transformToIndicateAt;
            targetIndicator.active = true;
        }

        // Kills the targeted boss and turns the tricorn into its consumed form.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FireBossHunter()
        {
            // This stub only kills the target and swaps in the consumed tricorn. In the game,
            // firing the tricorn also awards the boss's trophy item.
            HurtBox target = currentTarget.hurtBox;
            if (!target || !target.healthComponent || !target.healthComponent.alive) return false;
            GameObject kill = Addressables.LoadAssetAsync<GameObject>("RoR2/DLC1/BossHunter/BossHunterKillEffect.prefab").WaitForCompletion();
            if (kill) EffectManager.SpawnEffect(kill, new EffectData { origin = target.transform.position }, true);
            if (NetworkServer.active) target.healthComponent.TrueKill(gameObject, gameObject, DamageType.Generic);
            SetFireEquipmentResult(new FireEquipmentResult
            {
                equipmentIndexToTransformInto = DLC1Content.Equipment.BossHunterConsumed.equipmentIndex,
            });
            InvalidateCurrentTarget();
            return true;
        }
    }

    // A marker shown on something (a reticle); it exists while active and has a prefab.
    public class Indicator
    {
        public readonly GameObject owner;
        private GameObject _visualizerPrefab;
        private Transform _targetTransform;
        private bool _active;

        public GameObject visualizerInstance { get; private set; }

        public Indicator(GameObject owner, GameObject visualizerPrefab)
        {
            this.owner = owner;
            _visualizerPrefab = visualizerPrefab;
        }

        public GameObject visualizerPrefab
        {
            get => _visualizerPrefab;
            set { if (_visualizerPrefab == value) return; _visualizerPrefab = value; Rebuild(); }
        }

        public Transform targetTransform
        {
            get => _targetTransform;
            // The visualizer moves only here and when it is rebuilt, so it does not follow a
            // moving target. The game's indicator repositions its visualizer every frame.
            set { _targetTransform = value; if (visualizerInstance && value) visualizerInstance.transform.position = value.position; }
        }

        public bool active
        {
            get => _active;
            set { if (_active == value) return; _active = value; Rebuild(); }
        }

        private void Rebuild()
        {
            if (visualizerInstance) Object.Destroy(visualizerInstance);
            visualizerInstance = null;
            if (!_active || !_visualizerPrefab) return;
            Vector3 at = _targetTransform ? _targetTransform.position : Vector3.zero;
            visualizerInstance = Object.Instantiate(_visualizerPrefab, at, Quaternion.identity);
        }
    }
}
