/*
 * A tower skill projectile that flies an arc lasting exactly 0.5 s instead of homing. Seek sets
 * the peak height and the rise time from whether the target is above the start. Update moves x
 * linearly and y along two sine-eased segments, then calls HitTarget when the time runs out.
 */
using UnityEngine;

public class TowerParaSkillEffect : TowerSkillEffect
{
    float _maxY;

    bool _up;

    const float TotalProgressSecond = 0.5f;

    float _timer = 0f;

    float _orgX = 0f;
    float _orgXDistance = 0f;

    float _orgY = 0f;
    float _upTime = 0f;

    public override void Seek(MTD.Views.EnemyView target, Vector3 targetPosition, MTD.Business.UserTower userTower, int sortingOrder)
    {
        base.Seek(target, targetPosition, userTower, sortingOrder);
        _up = targetPosition.y > transform.position.y;
        
        if(_up)
        {
            // Rising shots peak 133 above the start and spend 0.33 s climbing; other shots peak
            // 33.25 above and climb for 0.165 s.
            _maxY = transform.position.y + 133f;
            _upTime = 0.33f;
        }
        else
        {
            _maxY = transform.position.y + 66.5f * 0.5f;
            _upTime = 0.165f;
        }

        
        _timer = 0f;
        // base.Seek has already used the previous travelSpeed for its countdown, and this Update
        // does not read it.
        this.travelSpeed = Mathf.Abs(targetPosition.x - transform.position.x) / TotalProgressSecond;

        _orgX = transform.position.x;
        _orgXDistance = transform.position.x - targetPosition.x;

        _orgY = transform.position.y;

        Debug.Log("start skill");
        Debug.Log("targetPosition:" + targetPosition.x + "," + targetPosition.y + " maxY:" + _maxY + " org:" + _orgX + "," + _orgY + " orgXDistance:" + _orgXDistance);
    }

    public override void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= TotalProgressSecond)
        {
            Renderer.sortingOrder = 550;

            HitTarget();
            return;

        }

        float x = 0f;
        float y = 0f;

        x = _orgX - _orgXDistance * _timer / TotalProgressSecond;

        if (_timer <= _upTime)
        {
            // Sine easing: at half of _upTime, y has covered about 71% of the climb, and it
            // reaches _maxY at _upTime.
            y = _orgY + (_maxY - _orgY) * Mathf.Sin(Mathf.PI * 0.5f * _timer / _upTime);

        }
        else
        {
            // Falls from the peak to the target height over the remaining time, for example 0.17 s
            // for a rising shot.
            y = _maxY - (_maxY - _targetPosition.y) * Mathf.Sin(Mathf.PI * 0.5f * (_timer - _upTime) / (TotalProgressSecond - _upTime));

        }

        // The direction is taken from the position before this frame's move, so the sprite faces
        // the target rather than its path.
        Vector3 dir = _targetPosition - transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
        transform.SetPositionAndRotation(new Vector3(x, y, transform.position.z), Quaternion.AngleAxis(angle, Vector3.forward));
    }
}
