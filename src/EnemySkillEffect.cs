using MTD.Business;
using MTD.Managers;
using MTD.Views;
using UnityEngine;

/// <summary>
/// An enemy skill sent at one tower or obstacle: on arrival a tower takes the skill (freeze, stun,
/// slow, removal) and an obstacle takes the skill's Amount as damage, or breaks at once when the
/// Amount is 0.
/// </summary>
public class EnemySkillEffect : MonoBehaviour
{
    public float speed = 200f;
    public Vector3 FirePointOffset;

    private Transform _target;
    private EnemySkill _enemySkill;

    public void Seek(Transform target, EnemySkill enemySkill)
    {
        _target = target;
        _enemySkill = enemySkill;
    }

    public void Update()
    {
        Vector3 dir = _target.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;

        if (dir.magnitude > distanceThisFrame)
        {
            transform.Translate(dir.normalized * distanceThisFrame, Space.World);
            return;
        }

        var towerView = _target.GetComponent<TowerView>();
        if (towerView != null)
        {
            towerView.TakeEnemySkill(_enemySkill);
        }
        else
        {
            var obstacleView = _target.GetComponent<ObstacleView>();
            if (obstacleView != null)
            {
                obstacleView.TakeDamage(_enemySkill.Amount > 0 ? (int)_enemySkill.Amount : int.MaxValue);
            }
        }
        Melsatra.SC.Resolve<EffectManager>().Despawn(gameObject);
    }
}
