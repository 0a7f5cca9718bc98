/*
 * Delivers a tower skill, with behaviour chosen by the skill's AOEType string. "SurroundCircle"
 * hits at once around the tower and despawns inside Seek. "ForwardLine" and "ForwardSquare" hit at
 * once along the aim direction and despawn when the child animator's callback fires. Every other
 * type flies like a projectile, and Update moves only "None" and "Circle"; HitTarget then applies
 * the skill to one enemy or runs the area query around the landing point. TriggerSkillEffect is
 * where each enemy receives the skill, reading _fromRight, which the area queries reset for every
 * enemy.
 */
using UnityEngine;
using MTD.Views;
using MTD.Business;
using MTD.Managers;

public class TowerSkillEffect : MonoBehaviour
{
    MTD.Managers.EffectManager _EffectManager;
    public MTD.Managers.EffectManager EffectManager
    {
        get
        {
            if (_EffectManager == null)
            {
                _EffectManager = Melsatra.SC.Resolve<MTD.Managers.EffectManager>();
            }
            return _EffectManager;
        }
    }

    MTD.Managers.SoundManager _SoundManager;
    public MTD.Managers.SoundManager SoundManager
    {
        get
        {
            if (_SoundManager == null)
            {
                _SoundManager = Melsatra.SC.Resolve<MTD.Managers.SoundManager>();
            }
            return _SoundManager;
        }
    }

    MTD.Managers.ViewManager _ViewManager;
    public MTD.Managers.ViewManager ViewManager
    {
        get
        {
            if (_ViewManager == null)
            {
                _ViewManager = Melsatra.SC.Resolve<MTD.Managers.ViewManager>();
            }
            return _ViewManager;
        }
    }

    public MTD.Business.UserTower UserTower
    {
        get;
        set;
    }

    private EnemyView _target;
    protected Vector3 _targetPosition;
    private Vector3 _targetDir;
    public float travelSpeed = 100f;
    public Renderer Renderer;
    public Vector3 FirePointOffset;
    public Vector3 FirePointOffsetBack;
    public GameObject impactEffect;
    public bool ImpactEffectOnEnemies;

    private float _updateSortingOrderCountdown;

    private bool _fromRight;

    public virtual void Seek(EnemyView target, Vector3 targetPosition, MTD.Business.UserTower userTower, int sortingOrder)
    {
        UserTower = userTower;
        Renderer.sortingOrder = sortingOrder;

        if (UserTower.TowerSkill.AOEType == "SurroundCircle")
        {
            // The circle is centred on the tower itself and ignores the given target.
            _targetPosition = transform.position;
            TriggerAOESkillEffect();
            if (!ImpactEffectOnEnemies && impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }

            EffectManager.Despawn(gameObject);
            
        }
        else if(UserTower.TowerSkill.AOEType == "ForwardLine" || UserTower.TowerSkill.AOEType == "ForwardSquare")
        {
            _targetPosition = targetPosition;
            if(target != null)
            {
                // A live target's current position sets the aim; otherwise the given position
                // does.
                _targetDir = target.GetPosition() - transform.position;
            }
            else
            {
                _targetDir = _targetPosition - transform.position;
            }

            TriggerAOESkillEffect();

            EffectAnimator animator = GetComponentInChildren<EffectAnimator>();
            if(animator != null)
            {
                // Despawn waits for the animator's callback, and the effect is turned along the
                // aim direction.
                GetComponentInChildren<EffectAnimator>().Init(() =>
                {
                    EffectManager.Despawn(gameObject);
                });

                float angle = Mathf.Atan2(_targetDir.y, _targetDir.x) * 180 / Mathf.PI;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }

            
        }
        else
        {
            this._target = target;
            _targetPosition = targetPosition;

            if (_target != null)
            {
                // As in TowerAttack, _fromRight is true when the target lies to the left of the
                // tower, so the hit comes from its right.
                _fromRight = _target.transform.position.x < transform.position.x;
            }
            else
            {
                _fromRight = _targetPosition.x < transform.position.x;
            }
            
            // Same timing as TowerAttack: a travelSpeed of 100 gives 0.8 s before the order
            // switches to 550.
            _updateSortingOrderCountdown = 0.2f * (400f / travelSpeed);
        }
    }

    public virtual void Update()
    {
        // Area types other than "Circle" were fully handled in Seek, so nothing moves here.
        if (UserTower.TowerSkill.AOEType != "None" && UserTower.TowerSkill.AOEType != "Circle")
        {
            return;
        }


        if (_updateSortingOrderCountdown > 0f)
        {
            _updateSortingOrderCountdown -= Time.deltaTime;

            if (_updateSortingOrderCountdown <= 0f)
            {
                Renderer.sortingOrder = 550;
            }
        }

        // Homes on the target while it is targetable; otherwise it flies to the last stored
        // position.
        if (_target != null && _target.CanTarget())
        {
            _targetPosition = _target.GetPosition();
        }
        
        Vector3 dir = _targetPosition - transform.position;
        float distanceThisFrame = travelSpeed * Time.deltaTime;

        // Arrives when the rest of the distance fits in this frame's step, so it never overshoots.
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();
            return;
        }

        transform.Translate(dir.normalized * distanceThisFrame, Space.World);

        float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

    }

    public void HitTarget()
    {
        // Only the listed tower ids play an impact sound; other towers land silently.
        switch (UserTower.TowerId)
        {
            case 1:
            case 2:
            case 3:
                SoundManager.PlayShootOrbImpact();
                break;
            case 6:
            case 12:
                SoundManager.PlayShootRockImpact();
                break;
        }

        if (UserTower.TowerSkill.AOEType == "None")
        {

            // Single attack
            if (_target != null && _target.CanTarget())
            {
                TriggerSkillEffect(_target);
                // The impact effect is attached to the enemy here, unless TriggerSkillEffect
                // already did for ImpactEffectOnEnemies.
                if (!ImpactEffectOnEnemies)
                {
                    _target.AttachImpactEffect(impactEffect, _target.transform, null);
                }
            }
            else
            {
                if (impactEffect != null)
                {
                    EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
                }
            }
        }
        else
        {
            // A "Circle" skill lands here and queries around _targetPosition, the landing point.
            TriggerAOESkillEffect();
            if (!ImpactEffectOnEnemies && impactEffect != null)
            {
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            }
        }

        EffectManager.Despawn(gameObject);
    }

    public void TriggerAOESkillEffect()
    {
        // Every area trigger shakes the map with the tower skill.
        ViewManager.MapView.ShowMapShakeEffect(UserTower.TowerSkill);

        switch (UserTower.TowerSkill.AOEType)
        {
            case "Circle":
            case "SurroundCircle":
                // Radius scaled by 66.5: an ImpactRadius of 2 covers 133 units.
                Collider[] hitColliders = Physics.OverlapSphere(_targetPosition, UserTower.TowerSkill.ImpactRadius * 66.5f);
                foreach (Collider collider in hitColliders)
                {
                    if (collider.tag == "Enemy")
                    {
                        // Set for each enemy because TriggerSkillEffect reads the field: true when
                        // the enemy is left of the effect.
                        _fromRight = transform.position.x > collider.transform.position.x;
                        TriggerSkillEffect(collider.transform.GetComponent<EnemyView>());
                    }
                }
                break;

            case "ForwardLine":
                // Hits every enemy-tagged collider the ray passes within 1000 units along the aim,
                // not only the first one.
                RaycastHit[] forwardLineCollids = Physics.RaycastAll(transform.position, _targetDir, 1000f);
                foreach (RaycastHit hit in forwardLineCollids)
                {
                    if (hit.collider.tag == "Enemy")
                    {
                        _fromRight = transform.position.x > hit.collider.transform.position.x;
                        TriggerSkillEffect(hit.transform.GetComponent<EnemyView>());
                    }
                }
                break;

            case "ForwardSquare":
                // The box sits one scaled radius ahead along the aim: with an ImpactRadius of 2
                // its centre is 133 units out, with half-sizes of 49.875 in x and 133 in y. It
                // isn't rotated, so those sizes stay along the world axes.
                hitColliders = Physics.OverlapBox(transform.position + _targetDir.normalized * UserTower.TowerSkill.ImpactRadius * 66.5f, new Vector3(66.5f * 0.75f, UserTower.TowerSkill.ImpactRadius * 66.5f));
                foreach (Collider collider in hitColliders)
                {
                    if (collider.tag == "Enemy")
                    {
                        _fromRight = transform.position.x > collider.transform.position.x;
                        TriggerSkillEffect(collider.transform.GetComponent<EnemyView>());
                    }
                }
                break;
        }
    }

    public void TriggerSkillEffect(EnemyView enemy)
    {
        // Area queries pass GetComponent results, which are null for enemy-tagged colliders that
        // have no EnemyView.
        if (enemy == null)
        {
            return;
        }

        enemy.TakeTowerSkill(UserTower, _fromRight);
        

        if (ImpactEffectOnEnemies && impactEffect != null)
        {
            enemy.AttachImpactEffect(impactEffect, enemy.transform, null);
        }
    }

    public void OnDrawGizmos()
    {

    }
    
}
