using MTD.Managers;
using MTD.Views;
using UnityEngine;

/// <summary>
/// An enemy's shot at the obstacle that blocks its way: flies to it and takes the attack off its
/// health, then returns to the effect pool.
/// </summary>
public class EnemyAttack : MonoBehaviour
{
    public float speed = 200f;
    public Vector3 FirePointOffset;

    private ObstacleView _target;
    private int _attack;

    public void Seek(ObstacleView target, int attack)
    {
        _target = target;
        _attack = attack;
    }

    public void Update()
    {
        Vector3 dir = _target.transform.position - transform.position;
        float distanceThisFrame = speed * Time.deltaTime;

        if (dir.magnitude <= distanceThisFrame)
        {
            _target.TakeDamage(_attack);
            Melsatra.SC.Resolve<EffectManager>().Despawn(gameObject);
            return;
        }

        transform.Translate(dir.normalized * distanceThisFrame, Space.World);
    }
}
