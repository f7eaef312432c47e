using UnityEngine;

/// <summary>
/// Raises OnAsleep and OnWakeUp by polling the rigidbody each physics step.
/// </summary>
public class BodyReporter : MonoBehaviour
{
	bool m_sleeping;
	public float m_timeoutdelay = 3.0f;
    	
    public event System.Action<Rigidbody> OnAsleep;
    public event System.Action<Rigidbody> OnWakeUp;
	void Start()
	{
		if(rigidbody == null)
			Debug.LogError("This component is to be used with a rigidbody.");
		
		m_sleeping = rigidbody.IsSleeping();
	}
	void OnEnable()
	{
		// After m_timeoutdelay seconds enabled, reports asleep even if physics never settled. The
		// next FixedUpdate may then report a wake-up if the body still moves.
		Invoke("timeout", m_timeoutdelay);
	}
	void OnDisable()
	{
		CancelInvoke("timeout");
	}
	void timeout()
	{
		if(!m_sleeping && OnAsleep!=null)
			OnAsleep(rigidbody);
		m_sleeping = true;
	}
	void FixedUpdate()
	{
		//perhaps a bit hacky (costly) but the rigidbody sleep/wakeup callbacks does not work with compound colliders (missed somewhere in the code)
		if(m_sleeping != rigidbody.IsSleeping())
		{
			m_sleeping = !m_sleeping;
			
			if(m_sleeping)
			{
				if(OnAsleep!=null)
					OnAsleep(rigidbody);
			}
			else
			{
				if(OnWakeUp!=null)
					OnWakeUp(rigidbody);
			}
		}
	}
}
