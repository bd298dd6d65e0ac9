/*
 * Enemy vehicle that lines up beside the player and then charges sideways across them. In the move
 * phase it steers toward a point 3.5 units from the player along its own right axis, on the side
 * it is already on, and switches to attack once within one unit of that point. In the attack phase
 * it drives along its right axis until it crosses the player's X, then goes idle. The Update
 * methods apply the velocity to the rigidbody, while the Get…Force methods compute the same
 * velocity and return it. A missing player sends it idle.
 */
using UnityEngine;

public class BasherEnemy : EnemyVehicle
{
    protected override void MoveUpdate()
    {
		Debug.LogError ("Move basher update called");
        if (player != null)
        {
            // Example: enemy at x=2 and player at x=10 picks -3.5, so with right along +X the
            // target is x=6.5, on the enemy's own side of the player.
            desirePoint = player.position + transform.right * (transform.position.x < player.position.x ? -3.5f : 3.5f);
            desirePoint.y = 0;
            desirePointForce = desirePoint - transform.position;

            if (desirePointForce.magnitude < 1)
            {
                SetStateAttack();
            }
            else
            {
	            // velVec is added to rather than reset, so last frame's velocity carries into the
	            // weighted blend before it is normalized to moveSpeed.
	            velVec += desirePointForce * desirePointRatio;
	            velVec += avoidEnemyForce * avoidEnemyRatio;
	            velVec += avoidObjectForce * avoidObjectRatio;
	            velVec.Normalize();
	            velVec *= moveSpeed;
                // Keeps the rigidbody's current vertical speed so gravity is not overwritten by
                // the horizontal steering.
                velVec.y = rb.velocity.y;
                rb.velocity = velVec;
			}
        }
        else
        {
            SetStateIdle();
        }
    }

	protected override Vector3 GetMoveForce ()
	{
        if (player != null)
        {
	        desirePoint = player.position + transform.right * (transform.position.x < player.position.x ? -3.5f : 3.5f);
	        desirePoint.y = 0;
	        desirePointForce = desirePoint - transform.position;

	        if (desirePointForce.magnitude < 1)
	        {
		        SetStateAttack();
	        }
	        else
	        {
		        velVec += desirePointForce * desirePointRatio;
		        velVec += avoidEnemyForce * avoidEnemyRatio;
		        velVec += avoidObjectForce * avoidObjectRatio;
		        velVec.Normalize();
		        velVec *= moveSpeed;
		        velVec.y = rb.velocity.y;
	        }
        }
	    else
	    {
		    SetStateIdle();
	    }
	    // On the attack-switch and idle paths the previous velVec is returned unchanged.
	    return velVec;
	}

	protected override void AttackUpdate()
    {
        // Accumulates one fixed timestep per call.
        inputTimer += Time.fixedDeltaTime;

        // Drives sideways toward the player from the side it lined up on (desirePoint) and goes
        // idle once it passes the player's X.
        if (player == null)
        {
            SetStateIdle();
        }
        else if (desirePoint.x < player.position.x)
        {
            velVec = transform.right * moveSpeed;
            velVec.y = rb.velocity.y;

            if (transform.position.x > player.position.x)
            {
                SetStateIdle();
            }
        }
        else
        {
            velVec = transform.right * -moveSpeed;

            if (transform.position.x < player.position.x)
            {
                SetStateIdle();
            }
        }
    }

	protected override Vector3 GetAttackForce ()
	{
        inputTimer += Time.fixedDeltaTime;

        if (player == null)
        {
            SetStateIdle();
        }
        else if (desirePoint.x < player.position.x)
        {
            velVec = transform.right * moveSpeed;
            velVec.y = rb.velocity.y;

            if (transform.position.x > player.position.x)
            {
                SetStateIdle();
            }
        }
        else
        {
            // Drives along negative right, the opposite of the branch above, because it lined up
            // on the player's other side.
            velVec = transform.right * -moveSpeed;
            velVec.y = rb.velocity.y;

            if (transform.position.x < player.position.x)
            {
                SetStateIdle();
            }
        }
		return velVec;
    }
}
