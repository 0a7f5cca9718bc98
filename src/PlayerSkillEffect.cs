/*
 * Plays a player skill at this object's position and damages enemies within the skill's radius.
 * TriggerEffect stores the map view, skill and callback; the impact runs when the skill animator's
 * callback fires, or at once if there is no animator. DoSkillImpact hits every enemy-tagged
 * collider that has an EnemyView, shakes the map and spawns impact effects. It then runs the
 * callback once and despawns this object.
 */
using MTD.Business;
using MTD.Managers;
using MTD.Views;
using System;
using UnityEngine;

public class PlayerSkillEffect : MonoBehaviour
{
    
    MTD.Managers.EffectManager _EffectManager;
    public MTD.Managers.EffectManager EffectManager
    {
        get
        {
            if (_EffectManager == null)
            {
                // Resolved on first use and cached.
                _EffectManager = Melsatra.SC.Resolve<MTD.Managers.EffectManager>();
            }
            return _EffectManager;
        }
    }
    public MTD.Business.UserPlayerSkill UserPlayerSkill
    {
        get;
        set;
    }
    
    public EffectAnimator SkillAnimator;

    public EffectAnimator SkillGroundAnimator;

    public GameObject ImpactEffect;

    public GameObject ImpactGroundEffect;

    MTD.Views.MapView _mapView;
    
    Action _cb;

    public bool TriggerEffect(MTD.Views.MapView mapView ,MTD.Business.UserPlayerSkill userPlayerSkill, Vector3 position, Action cb = null)
    {
        _cb = cb;
        _mapView = mapView;
        transform.position = transform.position;
        UserPlayerSkill = userPlayerSkill;
        
        if (SkillAnimator != null)
        {
            SkillAnimator.Init(() =>
            {
                DoSkillImpact();
            });
        }
        else
        {
            DoSkillImpact();
        }
        
        if (SkillGroundAnimator != null)
        {
            SkillGroundAnimator.Init();
            SkillGroundAnimator.PlayAnimation("animation");
        }

        // Always returns true.
        return true;
    }

    public void DoSkillImpact()
    {
        // The radius is scaled by 66.5, so a radius of 2 checks 133 units around this object.
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, UserPlayerSkill.CurrentPlayerSkillUpgrade.Radius * 66.5f);
        foreach (Collider collider in hitColliders)
        {
            if (collider.tag == "Enemy")
            {
                EnemyView enemyView = collider.GetComponent<EnemyView>();
                if (enemyView != null)
                {
                    enemyView.TakePlayerSkill(UserPlayerSkill);
                }
            }

        }

        _mapView.ShowMapShakeEffect(UserPlayerSkill);
        
        if (ImpactEffect != null)
        {
            // The impact effect uses the child renderer's sorting order; the ground effect uses
            // -1.
            EffectManager.SpawnEffect(ImpactEffect, transform.position, GetComponentInChildren<Renderer>().sortingOrder);
        }

        if (ImpactGroundEffect != null)
        {
            EffectManager.SpawnEffect(ImpactGroundEffect, transform.position, -1);
        }
        

        if(_cb != null)
        {
            // The callback is cleared before it is invoked, so it cannot run twice if the impact
            // is triggered again.
            var cb = _cb;
            _cb = null;
            cb();
        }

        EffectManager.Despawn(gameObject);
    }


}
