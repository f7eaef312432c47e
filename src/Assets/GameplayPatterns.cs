/*
 * Keeps a window of gameplay blocks active along x around the bike. Child objects are grouped by
 * their GameplayBlock difficulty and hidden. As the bike advances, blocks are activated and placed
 * one 12-unit slot at a time, each picked at random from the inactive blocks of the difficulty
 * named by the next digit of the current m_Partition. update_difficulty walks m_Difficulties by
 * bike x and interpolates m_consigne_vitesse and the music volume between keys. Coins in a placed
 * block show only when a reservoir fed by distance travelled covers them.
 */
using UnityEngine;

[System.Serializable]
public class GameplayKey
{
	public float	m_Distance;
	public float	m_VitesseCible;
	public string	m_Partition;
	public float m_ZikLevel;
}

public class GameplayPatterns : MonoBehaviour
{
    /// <summary>
    /// Slot width along x; the block for slot id n is placed at x = n * 12.
    /// </summary>
    const float c_bloc_size = 12f;
    /// <summary>
    /// The window holds m_NumBlocksBefore + 1 + m_NumBlocksAfter blocks, 5 with these defaults.
    /// </summary>
    public int m_NumBlocksBefore = 2;
    public int m_NumBlocksAfter = 2;
    /// <summary>
    /// Coin rate as a count over a distance: with the defaults, 1000 per 10000 units, one coin of
    /// credit per 10 units of x travelled.
    /// </summary>
    public int m_CoinDistributionCount = 1000;
    public int m_CoinDistributionDistance = 10000;

	/// <summary>
	/// Upper bound on coin credit carried over by emitted.
	/// </summary>
	const int m_TailleReservoir = 50;

	public GameplayKey[] m_Difficulties;
	Transform m_bikeTransform;
    BikeMove m_bike;
    PlaneTrigger m_bikeTrigger;
	int m_difficulty;
	float m_consigne_vitesse;
	int m_partition_index;
	public struct LevelBlocks
	{
		public int m_id_alloc;
		public GameObject[] m_blocks;
	}
	/// <summary>
	/// Indexed by GameplayBlock.m_Difficulty; an index with no child block keeps a default entry
	/// whose m_blocks is null.
	/// </summary>
	LevelBlocks[] m_level_blocks;
	/// <summary>
	/// Slot i holds the block placed at slot id m_current_start_id + i.
	/// </summary>
	GameObject[] m_todisplay;
	int m_current_start_id;
	/// <summary>
	/// Scratch list of candidates reused by get_block, so no array is allocated per pick.
	/// </summary>
	GameObject[] m_possible_blocs;

	/// <summary>
	/// Advances m_difficulty by at most one step per call, comparing bike x with the next row's
	/// m_Distance, so rows are expected in ascending distance.
	/// </summary>
	void update_difficulty()
	{
		float afinal = 0f;

        int numlevels = m_Difficulties.Length;
        // Once the last row is reached, speed and volume keep the values written on the call that
        // reached it.
        if(m_difficulty == numlevels-1)
            return;

		float d = m_bikeTransform.position.x;
        if(d >= m_Difficulties[m_difficulty+1].m_Distance)
        {
            m_difficulty++;
			// Set to the last index so the next get_block wraps to 0 and the new partition starts
			// at its first character.
			m_partition_index = m_Difficulties[m_difficulty].m_Partition.Length - 1;
        }

        if(m_difficulty == numlevels-1)  //last level
		{
			m_consigne_vitesse = m_Difficulties[numlevels-1].m_VitesseCible;
			afinal = m_Difficulties[numlevels-1].m_ZikLevel;
		}
		else
		{
			// Example: rows at distances 0 and 1000 with m_VitesseCible 10 and 20; at x = 250 lerp
			// is 0.25 and the target speed is 12.5.
			float lerp = Mathf.InverseLerp(m_Difficulties[m_difficulty].m_Distance, m_Difficulties[m_difficulty+1].m_Distance, d);
			m_consigne_vitesse = Mathf.Lerp(m_Difficulties[m_difficulty].m_VitesseCible, m_Difficulties[m_difficulty+1].m_VitesseCible, lerp);
			afinal = Mathf.Lerp(m_Difficulties[m_difficulty].m_ZikLevel, m_Difficulties[m_difficulty+1].m_ZikLevel, lerp);
		}
		Game.Instance.m_inGameZik.volume = afinal;
	}
	/// <summary>
	/// Resets difficulty, partition and coin state only; blocks are handled by the callers.
	/// </summary>
	void reset_all()
	{
		m_difficulty = 0;
		m_partition_index = 0;
		m_consigne_vitesse = m_Difficulties[0].m_VitesseCible;
		m_reservoir_pieces = 0;
		m_last_emission_dist = 0f;
	}

	/// <summary>
	/// Every child must carry a GameplayBlock, since its m_Difficulty is read without a null check.
	/// The array size is the highest difficulty plus one: difficulties {0, 2} give 3 entries.
	/// </summary>
	void build_block_lists()
	{
		//for each gameplay children fill array for given difficulty
		var alllists = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<GameObject>>();
		foreach(Transform child in transform)
		{
			var gpblock = child.gameObject.GetComponent<GameplayBlock>();

			if(!alllists.ContainsKey(gpblock.m_Difficulty))
				alllists.Add(gpblock.m_Difficulty, new System.Collections.Generic.List<GameObject>());
			alllists[gpblock.m_Difficulty].Add(child.gameObject);
		}
		//fill LevelBlocks for all difficulty found
		int num_difficulties = 0;
		foreach(int d in alllists.Keys)
			num_difficulties = Mathf.Max(num_difficulties, d+1);
		m_level_blocks = new LevelBlocks[num_difficulties];
		foreach(var x in alllists)
		{
			m_level_blocks[x.Key] = new LevelBlocks();
			m_level_blocks[x.Key].m_id_alloc = 0;
			m_level_blocks[x.Key].m_blocks = x.Value.ToArray();
		}
	}

	/// <summary>
	/// After this, activeSelf marks a block as in use, which get_block relies on.
	/// </summary>
	void hide_all_blocks()
	{
		foreach(Transform child in transform)
			child.gameObject.SetActive(false);
	}
	/// <summary>
	/// Example: bike x = 30 gives k = 2 and, with 2 before and 2 after, slots 0 to 4.
	/// </summary>
	void first_fill_blocks()
	{
		int k = Mathf.FloorToInt(m_bikeTransform.position.x/c_bloc_size);


		int start_id = k - m_NumBlocksBefore;
		int count = m_NumBlocksBefore+1 + m_NumBlocksAfter;
		
		m_current_start_id = start_id;
		m_difficulty = 0;
		// Starts m_NumBlocksBefore + 1 steps before index 0, so the block at the bike's own slot
		// uses the first character. With length 4 and 2 before, the start is 1 and the picks read
		// 2, 3, 0.
		m_partition_index = (int)Mathf.Repeat(m_Difficulties[m_difficulty].m_Partition.Length-1-m_NumBlocksBefore, m_Difficulties[m_difficulty].m_Partition.Length); // Fill the first with 0 difficulty
		
		for(int i=0;i<count;i++)
			m_todisplay[i] = get_block(i+start_id);
	}
	/// <summary>
	/// Shifts the window by at most one slot per frame, so a jump of several slots is caught up
	/// over the following frames.
	/// </summary>
	void update_fill_blocks()
	{
		int k = Mathf.FloorToInt(m_bikeTransform.position.x/c_bloc_size);
		int start_id = k - m_NumBlocksBefore;
		int count = m_NumBlocksBefore+1 + m_NumBlocksAfter;
		if(start_id > m_current_start_id)
		{
			if(m_todisplay[0] != null)
            {
                // The leaving block's coins are removed from the trigger and the block is
                // deactivated, so it can be picked again at once.
                m_bikeTrigger.remove(m_todisplay[0].GetComponent<GameplayBlock>().m_coin_objects);
				m_todisplay[0].SetActive(false);
            }
			for(int i=0;i<count-1;i++)
				m_todisplay[i] = m_todisplay[i+1];
			m_current_start_id++;
			// Fills the freed last slot at slot id m_current_start_id + count - 1.
			m_todisplay[count-1] = get_block(m_current_start_id+count-1);
			for(int i=0;i<count-1;i++)
			for(int j=i+1;j<count;j++)
			{
				if(m_todisplay[i]==m_todisplay[j])
				{
					UnityEngine.Debug.Break();
					UnityEngine.Debug.LogError("BBBBBBBAAAAAAAADDDDDD");
				}
			}
		}
	}
	/// <summary>
	/// Advances the partition, collects blocks of that difficulty that are neither active nor
	/// already in the window, and picks one through Game.Instance.random. It then places the block,
	/// activates it and sets up its coins.
	/// </summary>
	GameObject get_block(int idpos)
	{
		// Wraps around the partition: with length 4, index 3 becomes 0.
		m_partition_index = (m_partition_index+1)%m_Difficulties[m_difficulty].m_Partition.Length;
		// A digit character minus '0' gives the difficulty: '2' gives 2.
		int k_dif = m_Difficulties[m_difficulty].m_Partition[m_partition_index]-'0';

		int count = m_NumBlocksBefore+1 + m_NumBlocksAfter;
		int k=-1;
		
		GameObject quelbloc;
		int maxsi = m_level_blocks[k_dif].m_blocks.Length;
		// The buffer only grows, to the largest pool seen.
		if(m_possible_blocs == null || m_possible_blocs.Length<maxsi)
			m_possible_blocs = new GameObject[maxsi];
		int num_possible = 0;
		foreach(var b in m_level_blocks[k_dif].m_blocks)
		{			
			if(b.activeSelf)
				continue;//deja actif
			
			bool present = false;
			foreach(var displayed in m_todisplay)
				if(displayed==b)
				{
					present = true;
					break;
				}
			if(present)
				continue;//deja present ailleurs ( fenetres chevauchantes impossibles pour certains trucs )
			
			
			m_possible_blocs[num_possible++] = b;
		}
		
		if(num_possible>0)
		{
			k = Game.Instance.random(num_possible);
			quelbloc = m_possible_blocs[k];
			for(int i=0;i<num_possible;i++)
				m_possible_blocs[i]=null;			//effacer les references, ne pas utiliser Remove et autres
		}
		else
		{
            UnityEngine.Debug.LogError("running out of gameplayblocks ... difficulty is "+k_dif);
            UnityEngine.Debug.developerConsoleVisible = true;
            UnityEngine.Debug.DebugBreak();
            UnityEngine.Debug.Break();
			return null;

		}
		
		Vector3 pos = quelbloc.transform.position;
		// Only x is set; y and z keep the block's authored position.
		pos.x = idpos * c_bloc_size;
		quelbloc.transform.position = pos;
		
		quelbloc.SetActive(true);
		
		var gpb_script = quelbloc.GetComponent<GameplayBlock>();

		//init coins
		int num_coins_in_block = gpb_script.m_coin_objects.Length;
		// A block's coins show all together or not at all. Example: ToEmit 7 and 5 coins show
		// them, and emitted(5) leaves 2 in the reservoir.
		bool visible = num_coins_in_block <= ToEmit;
		foreach(var x in gpb_script.m_coins)
		{
		    x.reset();
			x.Visible = visible;
		}

		if(visible)
		{
            m_bikeTrigger.add(gpb_script.m_coin_objects);
			emitted(num_coins_in_block);
		}
		
		return quelbloc;
	}
	
	void Start ()
	{
		// The bike is the target of the CameraTracking on the object named "Game Camera".
		m_bikeTransform = GameObject.Find("Game Camera").GetComponent<CameraTracking>().target;
        m_bike = m_bikeTransform.GetComponent<BikeMove>();
        m_bikeTrigger = m_bikeTransform.GetComponent<PlaneTrigger>();
		reset_all();
		build_block_lists();
		hide_all_blocks();
		// Must be allocated before first_fill_blocks, which writes into it and which get_block
		// scans.
		m_todisplay = new GameObject[m_NumBlocksAfter+m_NumBlocksBefore+1];
		first_fill_blocks();
	}
	
	// Update is called once per frame
	void Update ()
	{
		update_difficulty();
		update_fill_blocks();
		m_bike.target_speed = m_consigne_vitesse;
	}

	int m_reservoir_pieces;
	float m_last_emission_dist;
	/// <summary>
	/// Stored credit plus whole coins earned since the last emission. Example: reservoir 2 and 35
	/// units moved with the defaults gives 2 + floor(3.5) = 5.
	/// </summary>
	int ToEmit
	{
		get
		{
			return m_reservoir_pieces + Mathf.FloorToInt((m_bikeTransform.position.x-m_last_emission_dist)*m_CoinDistributionCount/m_CoinDistributionDistance);
		}
	}
	void emitted(int num_emitted)
	{
		// Clamped to 0..50; moving the checkpoint drops the fractional remainder, such as the 0.5
		// coin in the ToEmit example.
		m_reservoir_pieces = Mathf.Clamp(ToEmit-num_emitted, 0, m_TailleReservoir);
		m_last_emission_dist = m_bikeTransform.position.x;
	}
	
    /// <summary>
    /// Acts only after Start has built the block lists. It removes the window's coins from the
    /// trigger before clearing the window, then refills it from difficulty 0.
    /// </summary>
    public void reset()
    {
        if(m_level_blocks != null)
        {
            m_bikeTransform = GameObject.Find("Game Camera").GetComponent<CameraTracking>().target;
		    m_bike = m_bikeTransform.GetComponent<BikeMove>();
		    m_bikeTrigger = m_bikeTransform.GetComponent<PlaneTrigger>();
		    reset_all();
		    foreach(var b in m_todisplay) if(b != null) m_bikeTrigger.remove(b.GetComponent<GameplayBlock>().m_coin_objects);
		    System.Array.Clear(m_todisplay, 0, m_todisplay.Length);
		    hide_all_blocks();
		    first_fill_blocks();
        }
    }
}
