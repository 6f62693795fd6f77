/*
 * Mirrors a fixed set of entity slots from a Quantum.Frame on the local side and reports their
 * lifecycle through the OnCreate and OnDestroy events. UpdateActiveEntities walks nineteen entity
 * types slot by slot in a fixed order. It compares each slot with the flag and version-or-hash
 * value stored for it in ActiveEntities and EntityVersion, and raises events when a slot turns on,
 * turns off, or changes that value while staying on. Destroy walks the same order and raises
 * OnDestroy for every slot still flagged active, so both walks must stay in step with each other
 * and with TOTAL_ENTITY_COUNT. Separately, per-type arrays of local component objects are reached
 * by an entity's Type and Index through Get/Set pairs, and some arrays are shared by several
 * entity types at fixed offsets.
 */
using System;

public class LocalComponents
{
    /// <summary>
    /// Raised with the EntityRef of a slot that has just become active. It is also raised as the
    /// second half of a destroy/create pair when an active slot's tracked value changes. Every
    /// raise uses ?.Invoke, so having no subscriber is allowed.
    /// </summary>
    public event Action<Quantum.EntityRef> OnCreate;
    /// <summary>
    /// Raised when a tracked slot stops being active, and before OnCreate when an active slot's
    /// tracked value changes. Destroy also raises it for each slot still flagged active.
    /// </summary>
    public event Action<Quantum.EntityRef> OnDestroy;

    /// <summary>
    /// This is the sum of the per-type slot counts walked by UpdateActiveEntities and Destroy:
    /// 5+50+2+4+56+56+50+120+60+25+27+10+10+20+10+9+4+5+10 = 533. If a group is added there or a
    /// count is changed, this constant must change to match, or the running index runs past the
    /// ends of both tracking arrays.
    /// </summary>
    private const int TOTAL_ENTITY_COUNT = 533;
    /// <summary>
    /// Holds one flag per tracked slot in global walk order: Players at 0–4, Bullets at 5–54, and
    /// so on up to MovingPlatformColliders at 523–532. It starts all false, so the first update
    /// raises OnCreate for every slot that is already active then.
    /// </summary>
    public bool[] ActiveEntities = new bool[TOTAL_ENTITY_COUNT];
    /// <summary>
    /// Holds the last seen Fields.Hash or EntityRef.Version for each slot, in the same order as
    /// ActiveEntities. It starts at zero and is overwritten on every update, whether or not the
    /// slot is active.
    /// </summary>
    public int[] EntityVersion = new int[TOTAL_ENTITY_COUNT];
    /// <summary>
    /// This array and the grass, animation, cloud, background and effect-region arrays below have
    /// no initializer and are not filled by the constructor. They stay null until other code
    /// assigns them, and no Get/Set method in this class reaches them.
    /// </summary>
    public SlomotionMaterial[] SlomotionMaterialComponents;
    public SimpleGrass[] SimpleGrassComponents;
    public DynamicGrass[] DynamicGrassComponents;
    public SlomotionAnimation[] SlomotionAnimationComponents;
    /// <summary>
    /// Sized for the 56 DestructionPiece slots. Unlike the arrays filled in the constructor, its
    /// elements start null, so GetDestructionPieceReference returns null for a piece until
    /// SetDestructionPieceReference stores a value.
    /// </summary>
    public DestructionPieceReference[] DestructionPieceReferenceComponents = new DestructionPieceReference[56];
    public Cloud[] CloudComponents;
    public LevelBackground[] LevelBackgroundComponents;
    /// <summary>
    /// This is a single shared instance, not one per entity.
    /// </summary>
    public ScoreDisplays ScoreDisplays = new ScoreDisplays();
    public EffectRegion[] EffectRegionComponents;
    /// <summary>
    /// Each sized Local* array matches the slot count of the entity type or types it serves; here
    /// that is 50 BulletRipple slots. The arrays are indexed by the entity's own per-type Index,
    /// not by the global position used in ActiveEntities.
    /// </summary>
    public LocalBulletRipple[] LocalBulletRippleComponents = new LocalBulletRipple[50];
    /// <summary>
    /// The 35 slots are shared by four types at fixed offsets: Player 0–4, Flyer 5–14, Jumper 15–24
    /// and Walker 25–34. The offsets in GetLocalSlowmotionCircle and SetLocalSlowmotionCircle
    /// depend on this layout.
    /// </summary>
    public LocalSlowmotionCircle[] LocalSlowmotionCircleComponents = new LocalSlowmotionCircle[35];
    /// <summary>
    /// Nine slots, one per EnemySpawner slot.
    /// </summary>
    public LocalEnemySpawner[] LocalEnemySpawnerComponents = new LocalEnemySpawner[9];
    /// <summary>
    /// This array and the shots, quick chat, death, skin and PlayerInstance arrays below each have
    /// 5 entries, one per Player slot.
    /// </summary>
    public LocalPlayerAnimation[] LocalPlayerAnimationComponents = new LocalPlayerAnimation[5];
    /// <summary>
    /// The 50 slots are shared as Flyer 0–9, Jumper 10–19, Bomb 20–39 and Walker 40–49, which
    /// matches the 10+10+20+10 slots those types have in the update walk.
    /// </summary>
    public LocalEnemy[] LocalEnemyComponents = new LocalEnemy[50];
    public LocalShots[] LocalShotsComponents = new LocalShots[5];
    public LocalQuickChat[] LocalQuickChatComponents = new LocalQuickChat[5];
    public LocalPlayerDeath[] LocalPlayerDeathComponents = new LocalPlayerDeath[5];
    public LocalPlayerSkin[] LocalPlayerSkinComponents = new LocalPlayerSkin[5];
    /// <summary>
    /// 50 entries, one per Bullet slot.
    /// </summary>
    public LocalBullet[] LocalBulletComponents = new LocalBullet[50];
    public PlayerInstance[] PlayerInstanceComponents = new PlayerInstance[5];
    /// <summary>
    /// 120 entries, matching the SlowmotionSoundEffect slots that GetLocalSoundEffect maps onto it.
    /// </summary>
    public LocalSoundEffect[] LocalSoundEffectComponents = new LocalSoundEffect[120];
    /// <summary>
    /// 60 entries, matching the SlowmotionParticleEffect slots that GetLocalParticleEffect maps
    /// onto it.
    /// </summary>
    public LocalParticleEffect[] LocalParticleEffectComponents = new LocalParticleEffect[60];
    /// <summary>
    /// 25 entries, one per Decoil slot.
    /// </summary>
    public LocalDecoil[] LocalDecoilComponents = new LocalDecoil[25];
    /// <summary>
    /// Four entries, one per AmmunitionCrate slot; the accessors map AmmunitionCrate entities here.
    /// </summary>
    public LocalRespawnableAmmunition[] LocalRespawnableAmmunitionComponents = new LocalRespawnableAmmunition[4];
    /// <summary>
    /// 27 entries, one per Icicle slot.
    /// </summary>
    public LocalIcicle[] LocalIcicleComponents = new LocalIcicle[27];
    /// <summary>
    /// Single shared instances, not one per entity.
    /// </summary>
    public MouseCursor MouseCursor = new MouseCursor();
    public UICache UICache = new UICache();

    /// <summary>
    /// Fills every array that has a size with a new default instance, except
    /// DestructionPieceReferenceComponents. For those types, getters return a non-null object for
    /// any valid index until a setter replaces it, and a setter may store null.
    /// </summary>
    public LocalComponents()
    {
        for (int i = 0; i < LocalBulletRippleComponents.Length; ++i)
        {
            LocalBulletRippleComponents[i] = new LocalBulletRipple();
        }
        for (int i = 0; i < LocalSlowmotionCircleComponents.Length; ++i)
        {
            LocalSlowmotionCircleComponents[i] = new LocalSlowmotionCircle();
        }
        for (int i = 0; i < LocalEnemySpawnerComponents.Length; ++i)
        {
            LocalEnemySpawnerComponents[i] = new LocalEnemySpawner();
        }
        for (int i = 0; i < LocalPlayerAnimationComponents.Length; ++i)
        {
            LocalPlayerAnimationComponents[i] = new LocalPlayerAnimation();
        }
        for (int i = 0; i < LocalEnemyComponents.Length; ++i)
        {
            LocalEnemyComponents[i] = new LocalEnemy();
        }
        for (int i = 0; i < LocalShotsComponents.Length; ++i)
        {
            LocalShotsComponents[i] = new LocalShots();
        }
        for (int i = 0; i < LocalQuickChatComponents.Length; ++i)
        {
            LocalQuickChatComponents[i] = new LocalQuickChat();
        }
        for (int i = 0; i < LocalPlayerDeathComponents.Length; ++i)
        {
            LocalPlayerDeathComponents[i] = new LocalPlayerDeath();
        }
        for (int i = 0; i < LocalPlayerSkinComponents.Length; ++i)
        {
            LocalPlayerSkinComponents[i] = new LocalPlayerSkin();
        }
        for (int i = 0; i < LocalBulletComponents.Length; ++i)
        {
            LocalBulletComponents[i] = new LocalBullet();
        }
        for (int i = 0; i < PlayerInstanceComponents.Length; ++i)
        {
            PlayerInstanceComponents[i] = new PlayerInstance();
        }
        for (int i = 0; i < LocalSoundEffectComponents.Length; ++i)
        {
            LocalSoundEffectComponents[i] = new LocalSoundEffect();
        }
        for (int i = 0; i < LocalParticleEffectComponents.Length; ++i)
        {
            LocalParticleEffectComponents[i] = new LocalParticleEffect();
        }
        for (int i = 0; i < LocalDecoilComponents.Length; ++i)
        {
            LocalDecoilComponents[i] = new LocalDecoil();
        }
        for (int i = 0; i < LocalRespawnableAmmunitionComponents.Length; ++i)
        {
            LocalRespawnableAmmunitionComponents[i] = new LocalRespawnableAmmunition();
        }
        for (int i = 0; i < LocalIcicleComponents.Length; ++i)
        {
            LocalIcicleComponents[i] = new LocalIcicle();
        }
    }

    /// <summary>
    /// Compares each slot's state in frame f with what the previous call recorded, raises the
    /// matching events, and then records the new state. It is meant to be called once per frame.
    /// Changes that happen between two calls are seen only as the net difference: a slot that went
    /// inactive and came back with a new version raises one OnDestroy/OnCreate pair, and one that
    /// came back with the same value raises nothing.
    /// </summary>
    public unsafe void UpdateActiveEntities(Quantum.Frame f)
    {
        // The global slot position. It advances once per slot across all groups, reaching 533
        // after the last group, and it selects entries in ActiveEntities and EntityVersion.
        int index = 0;
        // Reads the frame's entity storage through a raw pointer. Each ptr->Type(0) call gives the
        // address of that type's slot 0, and adding i moves to slot i, so a loop bound larger than
        // that type's slot count would read past its slots.
        var ptr =  f._entities;
        var player = ptr->Player(0);
        // Players, global indices 0–4.
        for (int i = 0; i < 5; ++i)
        {
            var e = player + i;
            // A slot counts as active only when DebugEnabled is set and Alloc is clear in its
            // Flags. Any other combination of the two bits is treated as inactive.
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            // Player slots track Fields.Hash instead of EntityRef.Version. A changed hash on a
            // player that stays active therefore raises OnDestroy then OnCreate.
            var h = e->Fields.Hash;
            // First case: the active flag flipped since the last call. Exactly one event fires,
            // OnCreate on turning on or OnDestroy on turning off, and the new flag is stored.
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            // Stored in every case, including for inactive slots and after an event fires. The
            // next call therefore compares against this frame's value.
            EntityVersion[index] = h;
            index++;
        }
        var bullet = ptr->Bullet(0);
        // Bullets, global indices 5–54, tracked by Fields.Hash.
        for (int i = 0; i < 50; ++i)
        {
            var e = bullet + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->Fields.Hash;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var teleporter = ptr->Teleporter(0);
        // Teleporters, global indices 55–56, tracked by EntityRef.Version.
        for (int i = 0; i < 2; ++i)
        {
            var e = teleporter + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var ammunitioncrate = ptr->AmmunitionCrate(0);
        // Ammunition crates, global indices 57–60.
        for (int i = 0; i < 4; ++i)
        {
            var e = ammunitioncrate + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var destructionpiece = ptr->DestructionPiece(0);
        // DestructionPieces, global indices 61–116, tracked by Fields.Hash.
        for (int i = 0; i < 56; ++i)
        {
            var e = destructionpiece + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->Fields.Hash;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var playerhitboxpart = ptr->PlayerHitboxPart(0);
        // PlayerHitboxParts, global indices 117–172.
        for (int i = 0; i < 56; ++i)
        {
            var e = playerhitboxpart + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var bulletripple = ptr->BulletRipple(0);
        // BulletRipples, global indices 173–222.
        for (int i = 0; i < 50; ++i)
        {
            var e = bulletripple + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var slowmotionsoundeffect = ptr->SlowmotionSoundEffect(0);
        // SlowmotionSoundEffects, global indices 223–342, tracked by Fields.Hash.
        for (int i = 0; i < 120; ++i)
        {
            var e = slowmotionsoundeffect + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->Fields.Hash;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var slowmotionparticleeffect = ptr->SlowmotionParticleEffect(0);
        // SlowmotionParticleEffects, global indices 343–402, tracked by Fields.Hash.
        for (int i = 0; i < 60; ++i)
        {
            var e = slowmotionparticleeffect + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->Fields.Hash;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var decoil = ptr->Decoil(0);
        // Decoils, global indices 403–427.
        for (int i = 0; i < 25; ++i)
        {
            var e = decoil + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var icicle = ptr->Icicle(0);
        // Icicles, global indices 428–454.
        for (int i = 0; i < 27; ++i)
        {
            var e = icicle + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var flyer = ptr->Flyer(0);
        // Flyers, global indices 455–464.
        for (int i = 0; i < 10; ++i)
        {
            var e = flyer + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var jumper = ptr->Jumper(0);
        // Jumpers, global indices 465–474.
        for (int i = 0; i < 10; ++i)
        {
            var e = jumper + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var bomb = ptr->Bomb(0);
        // Bombs, global indices 475–494.
        for (int i = 0; i < 20; ++i)
        {
            var e = bomb + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var walker = ptr->Walker(0);
        // Walkers, global indices 495–504.
        for (int i = 0; i < 10; ++i)
        {
            var e = walker + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var enemyspawner = ptr->EnemySpawner(0);
        // EnemySpawners, global indices 505–513.
        for (int i = 0; i < 9; ++i)
        {
            var e = enemyspawner + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var speciallevelcollider = ptr->SpecialLevelCollider(0);
        // SpecialLevelColliders, global indices 514–517.
        for (int i = 0; i < 4; ++i)
        {
            var e = speciallevelcollider + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var movingplatform = ptr->MovingPlatform(0);
        // MovingPlatforms, global indices 518–522.
        for (int i = 0; i < 5; ++i)
        {
            var e = movingplatform + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
        var movingplatformcollider = ptr->MovingPlatformCollider(0);
        // MovingPlatformColliders, global indices 523–532. This is the last group, so index ends
        // at 533, equal to TOTAL_ENTITY_COUNT.
        for (int i = 0; i < 10; ++i)
        {
            var e = movingplatformcollider + i;
            var active = (e->Flags & (Quantum.ComponentFlags.DebugEnabled | Quantum.ComponentFlags.Alloc)) == Quantum.ComponentFlags.DebugEnabled;
            var h = e->EntityRef.Version;
            if (ActiveEntities[index] != active) {
            if (active) {
                OnCreate?.Invoke(e->EntityRef);
            } else {
                OnDestroy?.Invoke(e->EntityRef);
            } 
                ActiveEntities[index] = active;
            } else if (EntityVersion[index] != h && active) {
                OnDestroy?.Invoke(e->EntityRef);
                OnCreate?.Invoke(e->EntityRef);
            }
            EntityVersion[index] = h;
            index++;
        }
    }

    /// <summary>
    /// Raises OnDestroy for every slot currently flagged active, using the flags recorded by the
    /// last UpdateActiveEntities call. It needs no frame. It only reads ActiveEntities and
    /// EntityVersion is not used here.
    /// </summary>
    public void Destroy()
    {
        int index = 0;
        // The groups and counts follow the same order as UpdateActiveEntities, so global index k
        // refers to the same slot in both methods. For example, index 5 is Bullet 0 and index 523
        // is MovingPlatformCollider 0.
        for (int i = 0; i < 5; ++i)
        {
            if (ActiveEntities[index]) {
                // The EntityRef is rebuilt from the type and the per-type slot number i, not read
                // from a frame.
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Player, i));
            }
            index++;
        }
        // Bullets, global indices 5–54.
        for (int i = 0; i < 50; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Bullet, i));
            }
            index++;
        }
        // Teleporters 55–56, then ammunition crates 57–60 below.
        for (int i = 0; i < 2; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Teleporter, i));
            }
            index++;
        }
        for (int i = 0; i < 4; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.AmmunitionCrate, i));
            }
            index++;
        }
        // DestructionPieces 61–116, then PlayerHitboxParts 117–172 below.
        for (int i = 0; i < 56; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.DestructionPiece, i));
            }
            index++;
        }
        for (int i = 0; i < 56; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.PlayerHitboxPart, i));
            }
            index++;
        }
        // BulletRipples 173–222.
        for (int i = 0; i < 50; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.BulletRipple, i));
            }
            index++;
        }
        // SlowmotionSoundEffects 223–342, then SlowmotionParticleEffects 343–402 below.
        for (int i = 0; i < 120; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.SlowmotionSoundEffect, i));
            }
            index++;
        }
        for (int i = 0; i < 60; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.SlowmotionParticleEffect, i));
            }
            index++;
        }
        // Decoils 403–427, then Icicles 428–454 below.
        for (int i = 0; i < 25; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Decoil, i));
            }
            index++;
        }
        for (int i = 0; i < 27; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Icicle, i));
            }
            index++;
        }
        // Enemy types follow: Flyers 455–464, Jumpers 465–474, Bombs 475–494 and Walkers 495–504.
        for (int i = 0; i < 10; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Flyer, i));
            }
            index++;
        }
        for (int i = 0; i < 10; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Jumper, i));
            }
            index++;
        }
        for (int i = 0; i < 20; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Bomb, i));
            }
            index++;
        }
        for (int i = 0; i < 10; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.Walker, i));
            }
            index++;
        }
        // EnemySpawners 505–513, then SpecialLevelColliders 514–517.
        for (int i = 0; i < 9; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.EnemySpawner, i));
            }
            index++;
        }
        for (int i = 0; i < 4; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.SpecialLevelCollider, i));
            }
            index++;
        }
        // MovingPlatforms 518–522, then MovingPlatformColliders 523–532 end the walk.
        for (int i = 0; i < 5; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.MovingPlatform, i));
            }
            index++;
        }
        for (int i = 0; i < 10; ++i)
        {
            if (ActiveEntities[index]) {
                OnDestroy?.Invoke(Quantum.EntityRef.Create(Quantum.EntityTypes.MovingPlatformCollider, i));
            }
            index++;
        }
    }

    /// <summary>
    /// Only DestructionPiece entities map to this array, and every other type returns null. A
    /// matching entity can still yield null because the array is not pre-filled. There is no range
    /// check, so an Index of 56 or more throws IndexOutOfRangeException.
    /// </summary>
    public DestructionPieceReference GetDestructionPieceReference(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.DestructionPiece: return DestructionPieceReferenceComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Stores value at the piece's own index. A call with any other entity type is ignored without
    /// error.
    /// </summary>
    public void SetDestructionPieceReference(Quantum.EntityRef entity, DestructionPieceReference value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.DestructionPiece: DestructionPieceReferenceComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// BulletRipple slot i maps to element i; other types return null.
    /// </summary>
    public LocalBulletRipple GetLocalBulletRipple(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.BulletRipple: return LocalBulletRippleComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not BulletRipples.
    /// </summary>
    public void SetLocalBulletRipple(Quantum.EntityRef entity, LocalBulletRipple value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.BulletRipple: LocalBulletRippleComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Maps four entity types into the shared 35-slot array by adding a per-type base offset to the
    /// entity's Index. For example, Jumper 3 gives 15+3 = 18 and Walker 9 gives 25+9 = 34, the last
    /// slot. Each base equals the previous base plus that type's slot count (0, 0+5, 5+10, 15+10).
    /// </summary>
    public LocalSlowmotionCircle GetLocalSlowmotionCircle(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalSlowmotionCircleComponents[0 + entity.Index];
            case Quantum.EntityTypes.Flyer: return LocalSlowmotionCircleComponents[5 + entity.Index];
            case Quantum.EntityTypes.Jumper: return LocalSlowmotionCircleComponents[15 + entity.Index];
            case Quantum.EntityTypes.Walker: return LocalSlowmotionCircleComponents[25 + entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Uses the same offsets as the getter. The two must change together, or a value stored for one
    /// entity would be read back for another.
    /// </summary>
    public void SetLocalSlowmotionCircle(Quantum.EntityRef entity, LocalSlowmotionCircle value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalSlowmotionCircleComponents[0 + entity.Index] = value; break;
            case Quantum.EntityTypes.Flyer: LocalSlowmotionCircleComponents[5 + entity.Index] = value; break;
            case Quantum.EntityTypes.Jumper: LocalSlowmotionCircleComponents[15 + entity.Index] = value; break;
            case Quantum.EntityTypes.Walker: LocalSlowmotionCircleComponents[25 + entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// EnemySpawner slot i maps to element i; other types return null.
    /// </summary>
    public LocalEnemySpawner GetLocalEnemySpawner(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.EnemySpawner: return LocalEnemySpawnerComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not EnemySpawners.
    /// </summary>
    public void SetLocalEnemySpawner(Quantum.EntityRef entity, LocalEnemySpawner value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.EnemySpawner: LocalEnemySpawnerComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player slot i maps to element i. The shots, quick chat, death, skin and PlayerInstance
    /// accessors below use the same one-to-one player mapping.
    /// </summary>
    public LocalPlayerAnimation GetLocalPlayerAnimation(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalPlayerAnimationComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetLocalPlayerAnimation(Quantum.EntityRef entity, LocalPlayerAnimation value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalPlayerAnimationComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Maps four enemy types into the shared 50-slot array by base offset. For example, Bomb 7
    /// gives 20+7 = 27 and Walker 9 gives 40+9 = 49. The Walker base is 40 rather than 30 because
    /// Bombs take 20 slots, 20–39.
    /// </summary>
    public LocalEnemy GetLocalEnemy(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Flyer: return LocalEnemyComponents[0 + entity.Index];
            case Quantum.EntityTypes.Jumper: return LocalEnemyComponents[10 + entity.Index];
            case Quantum.EntityTypes.Bomb: return LocalEnemyComponents[20 + entity.Index];
            case Quantum.EntityTypes.Walker: return LocalEnemyComponents[40 + entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Uses the same offsets as GetLocalEnemy; the two must stay identical.
    /// </summary>
    public void SetLocalEnemy(Quantum.EntityRef entity, LocalEnemy value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Flyer: LocalEnemyComponents[0 + entity.Index] = value; break;
            case Quantum.EntityTypes.Jumper: LocalEnemyComponents[10 + entity.Index] = value; break;
            case Quantum.EntityTypes.Bomb: LocalEnemyComponents[20 + entity.Index] = value; break;
            case Quantum.EntityTypes.Walker: LocalEnemyComponents[40 + entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player-only lookup, indexed by the player's slot.
    /// </summary>
    public LocalShots GetLocalShots(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalShotsComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetLocalShots(Quantum.EntityRef entity, LocalShots value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalShotsComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player-only lookup; other types return null.
    /// </summary>
    public LocalQuickChat GetLocalQuickChat(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalQuickChatComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetLocalQuickChat(Quantum.EntityRef entity, LocalQuickChat value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalQuickChatComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player-only lookup; other types return null.
    /// </summary>
    public LocalPlayerDeath GetLocalPlayerDeath(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalPlayerDeathComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetLocalPlayerDeath(Quantum.EntityRef entity, LocalPlayerDeath value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalPlayerDeathComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player-only lookup; other types return null.
    /// </summary>
    public LocalPlayerSkin GetLocalPlayerSkin(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return LocalPlayerSkinComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetLocalPlayerSkin(Quantum.EntityRef entity, LocalPlayerSkin value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: LocalPlayerSkinComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Bullet slot i maps to element i; other types return null.
    /// </summary>
    public LocalBullet GetLocalBullet(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Bullet: return LocalBulletComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Bullets.
    /// </summary>
    public void SetLocalBullet(Quantum.EntityRef entity, LocalBullet value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Bullet: LocalBulletComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Player-only lookup into the 5 PlayerInstance entries.
    /// </summary>
    public PlayerInstance GetPlayerInstance(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: return PlayerInstanceComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Players.
    /// </summary>
    public void SetPlayerInstance(Quantum.EntityRef entity, PlayerInstance value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Player: PlayerInstanceComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// The sound array is keyed by SlowmotionSoundEffect entities, so SlowmotionSoundEffect slot i
    /// maps to element i of the 120.
    /// </summary>
    public LocalSoundEffect GetLocalSoundEffect(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.SlowmotionSoundEffect: return LocalSoundEffectComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not SlowmotionSoundEffects.
    /// </summary>
    public void SetLocalSoundEffect(Quantum.EntityRef entity, LocalSoundEffect value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.SlowmotionSoundEffect: LocalSoundEffectComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// SlowmotionParticleEffect slot i maps to element i of the 60; other types return null.
    /// </summary>
    public LocalParticleEffect GetLocalParticleEffect(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.SlowmotionParticleEffect: return LocalParticleEffectComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not SlowmotionParticleEffects.
    /// </summary>
    public void SetLocalParticleEffect(Quantum.EntityRef entity, LocalParticleEffect value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.SlowmotionParticleEffect: LocalParticleEffectComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Decoil slot i maps to element i; other types return null.
    /// </summary>
    public LocalDecoil GetLocalDecoil(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Decoil: return LocalDecoilComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Decoils.
    /// </summary>
    public void SetLocalDecoil(Quantum.EntityRef entity, LocalDecoil value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Decoil: LocalDecoilComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// The respawnable-ammunition array is keyed by AmmunitionCrate entities, slots 0–3.
    /// </summary>
    public LocalRespawnableAmmunition GetLocalRespawnableAmmunition(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.AmmunitionCrate: return LocalRespawnableAmmunitionComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not AmmunitionCrates.
    /// </summary>
    public void SetLocalRespawnableAmmunition(Quantum.EntityRef entity, LocalRespawnableAmmunition value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.AmmunitionCrate: LocalRespawnableAmmunitionComponents[entity.Index] = value; break;
            default: break;
        }
    }

    /// <summary>
    /// Icicle slot i maps to element i of the 27; other types return null.
    /// </summary>
    public LocalIcicle GetLocalIcicle(Quantum.EntityRef entity)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Icicle: return LocalIcicleComponents[entity.Index];
            default: return null;
        }
    }

    /// <summary>
    /// Ignores entities that are not Icicles.
    /// </summary>
    public void SetLocalIcicle(Quantum.EntityRef entity, LocalIcicle value)
    {
        switch(entity.Type) {
            case Quantum.EntityTypes.Icicle: LocalIcicleComponents[entity.Index] = value; break;
            default: break;
        }
    }
}
