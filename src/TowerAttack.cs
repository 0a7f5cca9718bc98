/*
 * A tower projectile that flies toward its enemy each frame and deals damage on arrival. Seek
 * loads the target, damage, splash radius and critical flag. Update follows the target's live
 * position while it can be targeted, and otherwise flies to the last known spot. HitTarget damages
 * one enemy, or every enemy-tagged collider within the radius, then spawns impact effects and
 * despawns the projectile. Damage carries the tower's element and the side the shot came from.
 */
using MTD.Business;
using MTD.Managers;
using MTD.Views;
using UnityEngine;

public class TowerAttack : MonoBehaviour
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

    public MTD.Business.UserTower UserTower
    {
        get;
        set;
    }

    private EnemyView _target;
    private Vector3 _targetPosition;
    public float speed = 100f;
    public Renderer Renderer;
    public Vector3 FirePointOffset;
    public Vector3 FirePointOffsetBack;
    private long _attack;
    private float _radius;
    private bool _critical;

    private bool _fromRight;

    public GameObject impactEffect;

    public GameObject impactEffectGround;

    private float _updateSortingOrderCountdown;

    public void Seek(EnemyView target, Vector3 targetPosition, MTD.Business.UserTower userTower, long attack, float radius, int sortingOrder, bool critical = false)
    {
        _target = target;
        _targetPosition = targetPosition;
        // True when the target is left of the projectile's start; this is passed on to TakeDamage.
        _fromRight = _targetPosition.x < transform.position.x;
        UserTower = userTower;
        _attack = attack;
        _radius = radius;
        _critical = critical;
        Renderer.sortingOrder = sortingOrder;

        // Sets the time before the sorting order switches: at speed 100 it is 0.2 * 4 = 0.8 s, and
        // at speed 400 it is 0.2 s.
        _updateSortingOrderCountdown = 0.2f * (400f / speed);
    }
    
    public void Update()
    {

        if (_updateSortingOrderCountdown > 0f)
        {
            _updateSortingOrderCountdown -= Time.deltaTime;

            if (_updateSortingOrderCountdown <= 0f)
            {
                // After the countdown the projectile draws at the fixed order 550 instead of the
                // order passed to Seek.
                Renderer.sortingOrder = 550;
            }
        }
        
        if(_target != null && _target.CanTarget())
        {
            // If the target can no longer be targeted, the projectile keeps flying to its last
            // stored position.
            _targetPosition = _target.GetPosition();
        }
        
        Vector3 dir = _targetPosition - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;

        // The projectile arrives once the remaining distance fits into this frame's step, so it
        // never overshoots and oscillates around the target.
        if (dir.magnitude <= distanceThisFrame)
        {
            HitTarget();
            return;
        }

        transform.Translate(dir.normalized * distanceThisFrame, Space.World);

        // Points the projectile along its travel direction by rotating it about z.
        float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

    }
    public void HitTarget()
    {
        // A radius of exactly 0 means single-target damage; any other value splashes.
        if (_radius == 0f)
        {

            // Single attack
            if (_target != null && _target.CanTarget())
            {
                Damage(_target);
                _target.AttachImpactEffect(impactEffect, _target.transform, impactEffectGround);
            }
            else
            {
                // With no valid target the impact is only visual, placed where the target was last
                // seen.
                EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
                if (impactEffectGround != null)
                {
                    EffectManager.SpawnEffect(impactEffectGround, _targetPosition, Renderer.sortingOrder);
                }
            }
        }
        else
        {
            AOEDamage();
            EffectManager.SpawnEffect(impactEffect, _targetPosition, Renderer.sortingOrder);
            if (impactEffectGround != null)
            {
                EffectManager.SpawnEffect(impactEffectGround, _targetPosition, Renderer.sortingOrder);
            }
        }

        EffectManager.Despawn(gameObject);
    }
    
    public void AOEDamage()
    {
        // Scaled the same way as the skill radius: a _radius of 1.5 covers 99.75 units.
        Collider[] hitColliders = Physics.OverlapSphere(_targetPosition, _radius * 66.5f);
        foreach (Collider collider in hitColliders)
        {
            if (collider.tag == "Enemy")
            {
                Damage(collider.gameObject.GetComponent<EnemyView>());
            }

        }
    }

    public void Damage(EnemyView enemy)
    {
        enemy.TakeDamage(_attack, _critical, false, _fromRight, UserTower.Tower.Element);
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Draws the scaled splash radius in the editor.
        Gizmos.DrawWireSphere(transform.position, _radius * 66.5f);
    }
    
}
