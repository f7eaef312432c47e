/*
 * Spins a coin about its local forward axis and, once other code assigns m_planes, m_target and
 * m_rigidbody, pulls it toward m_target. Visible switches the component and renderer together and
 * clears m_planes when hiding, which stops the pull. reset puts the coin back at its parent-local
 * origin with the Start rotation and drops every magnet reference.
 */
using UnityEngine;

public class GP_coin : MonoBehaviour
{
	public uint m_CoinValue;
	public float m_RotationSpeed;
	float m_angle;
	Quaternion m_firstRotation;
	internal PlaneTrigger m_planes;
	internal Transform m_target;
	internal Rigidbody m_rigidbody;
	internal	Transform m_transform;
	Vector3 m_speed = Vector3.zero;
	
	void Start ()
	{
		m_firstRotation = Quaternion.Euler(290f, 0f, 0f);
		m_angle = Random.Range(0f, 360f);
		m_fvisible = enabled;
        m_transform = transform;
	}

	public void reset()
	{
        m_transform = transform;
		m_angle = 0f;
        m_transform.localRotation = m_firstRotation;
		m_transform.localPosition = Vector3.zero;
		m_speed = Vector3.zero;
		m_planes = null;
		m_target = null;
		m_rigidbody = null;
		m_fvisible = enabled;
	}
	
	bool m_fvisible;	
	public bool Visible
	{
		get
		{
			return m_fvisible;
		}
		set
		{
			if(m_fvisible != value)
			{
				m_fvisible = value;
				enabled = value;
				renderer.enabled = value;
				if(!value)
					m_planes = null;
			}
		}
	}
	
	void Update ()
    {
        float dt = Time.deltaTime;
		m_transform.localRotation = m_firstRotation * Quaternion.AngleAxis(m_angle, Vector3.forward);
		m_angle = Mathf.Repeat(m_angle + m_RotationSpeed*dt, 360f);
        
		if(m_planes != null)
        {
            Vector3 newpos = m_transform.position;
            Vector3 direction = m_target.position-newpos;
            // Accelerates toward the target while drag pulls the coin's speed toward the
            // rigidbody's velocity.
            Vector3 accel = direction.normalized * m_planes.m_MagnetForce - (m_speed-m_rigidbody.velocity)*m_planes.m_MagnetDrag;
            // Constant-acceleration step: position moves by v·dt + a·dt²/2 before the speed is
            // updated.
            newpos +=  (m_speed + accel*dt/2f)*dt;
            m_speed += accel*dt;
            m_transform.position = newpos;
        }
    }
}
