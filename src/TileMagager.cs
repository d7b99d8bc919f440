/*
 * Builds an endless road from pooled tile prefabs, keeps a spline waypoint path in step with the
 * tiles and spawns pooled AI cars ahead of the player. Awake fills the tile pool for the map type,
 * lays three tiles and creates the player car. Start fills the car pool, places the first AI cars
 * and starts TileCheck, which every 0.2 s either recycles the oldest tile once it is over 200
 * units behind the top camera or spawns a car when Update's countdown has run out. Tile names
 * carry an '&entry_exit_waypointCount' suffix that the tile functions parse to chain tiles and
 * trim waypoints.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class TileMagager : MonoBehaviour
{

    public CarMain carMain;
    public Camera topCamera;

    /// <summary>
    /// Pool of every tile instance for the chosen map; a tile counts as in use exactly while it is
    /// active, which is how getActiveRandomTile tells free ones apart.
    /// </summary>
    private List<GameObject> tileList = new List<GameObject>();
    private List<GameObject> carList = new List<GameObject>();


    public GameObject[] AiCarPrefabs;	
	public GameObject[] PlayerCarPrefabs;
    public GameObject AiCars;


    private int tileSize = 400;

    /// <summary>
    /// Tiles on the road in order: the first is the oldest, which TileCheck measures and recycles,
    /// and the last is the one AddRandomTile attaches to.
    /// </summary>
    private List<Transform> backgroundPart = new List<Transform>();


    public SplinePathWaypoints splinePathWaypoints;
	
	/// <summary>
	/// Current gap between mid-race spawns; each spawn multiplies it by 0.97 or 0.98 down to a
	/// per-map floor and reloads carSpawnDelay with it, which Update counts down.
	/// </summary>
	private float carSpawnInitialDelay = 3.0f;     
	/// <summary>
	/// Grows with race time up to 90 and is added to each new AI car's WaypointSpeedoffset.
	/// </summary>
	private float carSpeedIncrease;
	private float carSpawnDelay;    
	private int initialAiNum = 5;
	
    /// <summary>
    /// MakeInActiveTile parses the number after this prefix in each waypoint name to renumber the
    /// path.
    /// </summary>
    private string m_waypointPreName = "Waypoint_";


    void Awake()
    {  	
		// The map type sets the spawn interval, the starting AI count and the tile mix; tiles are
		// later drawn uniformly from the pool, so the copy counts act as weights, e.g. on map 0,
		// 16 of 28 tiles are plain straights.
		switch(GameManager.Instance().mapType)
		{
		case 0 :
	       	carSpawnDelay = carSpawnInitialDelay = 3.0f;
		    initialAiNum = 4;

		    addTile("Prefabs/Snow/snow_base_line_none",16);
		    addTile("Prefabs/Snow/snow_base_line_halfdown",3);
		    addTile("Prefabs/Snow/snow_base_line_halfup",3);
		    addTile("Prefabs/Snow/snow_base_line_down",2);
		    addTile("Prefabs/Snow/snow_base_line_up",2);
		    addTile("Prefabs/Snow/snow_base_rightcurve_none",1);
		    addTile("Prefabs/Snow/snow_base_leftcurve_none",1);
			break;
			
		case 1 :
		    carSpawnDelay = carSpawnInitialDelay = 2.8f;
		    initialAiNum = 5;

    		addTile("Prefabs/Sea/sea_base_line_none",6);
		    addTile("Prefabs/Sea/sea_base_line_halfdown",3);
		    addTile("Prefabs/Sea/sea_base_line_halfup",3);
		    addTile("Prefabs/Sea/sea_base_line_down",3);
		    addTile("Prefabs/Sea/sea_base_line_up",3);
		    addTile("Prefabs/Sea/sea_base_rightcurve_none",1);
		    addTile("Prefabs/Sea/sea_base_leftcurve_none",1);
			break;
			
		case 2 :
		    carSpawnDelay = carSpawnInitialDelay = 2.6f;
		    initialAiNum = 6;
			
		    addTile("Prefabs/City/city_base_line_none",8);
		    addTile("Prefabs/City/city_base_line_halfdown",3);
		    addTile("Prefabs/City/city_base_line_halfup",3);
		    addTile("Prefabs/City/city_base_line_down",3);
		    addTile("Prefabs/City/city_base_line_up",3);
		    addTile("Prefabs/City/city_base_rightcurve_none",1);
		    addTile("Prefabs/City/city_base_leftcurve_none",1);
		    addTile("Prefabs/City/city_right_corner_none",1);
		    addTile("Prefabs/City/city_left_corner_none",1);
			break;
			
		case 3 :
		    carSpawnDelay = carSpawnInitialDelay = 2.4f;
		    initialAiNum = 7;

		    addTile("Prefabs/Hill/hill_base_line_none",4);
		    addTile("Prefabs/Hill/hill_base_line_halfdown",3);
		    addTile("Prefabs/Hill/hill_base_line_halfup",3);
		    addTile("Prefabs/Hill/hill_base_line_down",4);
		    addTile("Prefabs/Hill/hill_base_line_up",4);
		    addTile("Prefabs/Hill/hill_base_rightcurve_none",2);
		    addTile("Prefabs/Hill/hill_base_leftcurve_none",2);
		    addTile("Prefabs/Hill/hill_right_corner_none",2);
		    addTile("Prefabs/Hill/hill_left_corner_none",2);
			break;
		}
		
	    for (int i = 0; i < 3; i++)
	    {
	        if (i == 0)
	        { // 출발
	            AddRandomTile(true);
	        }
	        else
	        {
	            AddRandomTile(false);
	        }
	    }
		// carType is 1-based, so car type 1 uses PlayerCarPrefabs[0].
		GameObject playerCar = Instantiate(PlayerCarPrefabs[GameManager.Instance().carType - 1]) as GameObject;
        playerCar.transform.position = new Vector3(0, 0.1f, -72);
        carMain.m_Car = playerCar.GetComponent<CarControl>();
    }

    IEnumerator Start()
    {
		//parking car
         for (int i = 0; i < AiCarPrefabs.Length; i++)
		{
			// Pool copies per prefab: 5 for indices 0 to 6, 2 for 7 to 9 and 1 from 10 on, so 12
			// prefabs give 7*5 + 3*2 + 2*1 = 43 cars.
			int carNum = 0;
			if(i > 9)
			{
				carNum = 1;
			}
			else if(i > 6)
			{
				carNum = 2;
			}
			else
			{
				carNum = 5;
			}
			
			for(int j=0;j<carNum;j++)
			{
	            GameObject aiCar = Instantiate(AiCarPrefabs[i]) as GameObject;
				aiCar.name = aiCar.name.Replace("(Clone)",string.Empty);
	            aiCar.transform.parent = AiCars.transform;
	            aiCar.SetActive(false);
	            carList.Add(aiCar);
	
	            // Waits a frame after each copy of prefabs 0, 8, 16 and so on, spreading
	            // instantiation over several frames.
	            if (i % 8 == 0)
	            {
	                yield return null;
	            }
			}
        }
		
        // Starting cars are placed one per frame near the start waypoints; TileCheck only begins
        // after this, since its spawns draw from carList.
        for (int i = 0; i < initialAiNum; i++)
        {
            AddCar(true);
            yield return null;
        }

        StartCoroutine("TileCheck");
    }

    /// <summary>
    /// Runs once per 0.2 s by starting a new copy of itself at the end; outside a running race it
    /// only reschedules.
    /// </summary>
    IEnumerator TileCheck()
    {
        yield return new WaitForSeconds(0.2f);
        if (carMain.IsRaceStarted && !carMain.IsRaceFinished)
        {
            // In the top camera's local space, a negative z means the oldest tile lies behind the
            // camera.
            Vector3 tilepos = topCamera.transform.InverseTransformPoint(backgroundPart.FirstOrDefault().position);
			
            if (tilepos.z < -200)
            {
                // The new tile is added before the old one is freed, so getActiveRandomTile cannot
                // hand back the tile being removed, and the new waypoints are appended before the
                // old ones are cut from the front.
                AddRandomTile(false);
                MakeInActiveTile(backgroundPart.FirstOrDefault());
            }
            else
            {
                // A car spawns only when the countdown has run out, the player is above 10% speed
                // and fewer than 30 active AI drivers exist (GetComponentsInChildren skips
                // inactive pooled cars); a tick that recycles a tile never spawns.
                if (carSpawnDelay <= 0.0f && carMain.speedPercent > 0.1f && 
					AiCars.GetComponentsInChildren<AIDriverController>().Length < 30)
                {
                    AddCar(false);
					
					switch(GameManager.Instance().mapType)
					{
					case 0 :
	                    // Map 0 example: 3.0 s becomes 2.91 s, then about 2.82 s, down to the 0.32
	                    // s floor; the other maps shrink by 2% per spawn to lower floors.
	                    carSpawnDelay = carSpawnInitialDelay = Mathf.Clamp(carSpawnInitialDelay * 0.97f, 0.32f, 10f);
						break;
					case 1 :
	                    carSpawnDelay = carSpawnInitialDelay = Mathf.Clamp(carSpawnInitialDelay * 0.98f, 0.28f, 10f);
						break;
					case 2 :
	                    carSpawnDelay = carSpawnInitialDelay = Mathf.Clamp(carSpawnInitialDelay * 0.98f, 0.24f, 10f);
						break;
					case 3 :
	                    carSpawnDelay = carSpawnInitialDelay = Mathf.Clamp(carSpawnInitialDelay * 0.98f, 0.20f, 10f);
						break;
					}
                }
				
            }
        }
        StartCoroutine("TileCheck");
    }
	
	void Update()
	{
		if (carMain.IsRaceStarted && !carMain.IsRaceFinished)
        {
			// The countdown and the speed bonus advance only during a race; the countdown may stay
			// below zero until TileCheck next reloads it.
			carSpawnDelay -= Time.deltaTime;
	        switch (GameManager.Instance().mapType)
	        {
	            case 0:
	                // Map 0 adds 0.2 per second and reaches the cap of 90 after 450 s; map 3 adds
	                // 0.35 and caps after about 257 s.
	                carSpeedIncrease = Mathf.Clamp(carSpeedIncrease + Time.deltaTime * 0.20f, 0f, 90f);
	                break;
	            case 1:
	                carSpeedIncrease = Mathf.Clamp(carSpeedIncrease + Time.deltaTime * 0.25f, 0f, 90f);
	                break;
	            case 2:
	                carSpeedIncrease = Mathf.Clamp(carSpeedIncrease + Time.deltaTime * 0.30f, 0f, 90f);
	                break;
	            case 3:
	                carSpeedIncrease = Mathf.Clamp(carSpeedIncrease + Time.deltaTime * 0.35f, 0f, 90f);
	                break;
			}
        }		
	}

    /// <summary>
    /// Creates number inactive copies of the Resources prefab under this object, each named with a
    /// default '&amp;6_0' suffix that AddRandomTile rebuilds whenever it places the tile.
    /// </summary>
    private void addTile(string path, int number)
    {		
		for(int i=0; i<number ; i++)
		{
        	GameObject tile = (GameObject)Instantiate(Resources.Load(path));
			tile.name = tile.name.Replace("(Clone)",string.Empty);
			tile.name += "&6_0";
			
        	tile.transform.parent = transform;
        	tile.SetActive(false);
			
        	tileList.Add(tile);
		}
    }

    /// <summary>
    /// The first tile is always the pool's first entry, the first prefab listed for the map;
    /// otherwise random indices are redrawn until one is inactive, so the pool must hold a free
    /// tile. Rotation is reset because AddRandomTile only sets it for exits other than 0.
    /// </summary>
    private GameObject getActiveRandomTile(bool first)
    {
		int id = 0;
		if(!first)
		{
	        do
	        {
	            id = Random.Range(0, tileList.Count);
	        }
	        while (tileList[id].activeInHierarchy);
		}
		
        tileList[id].SetActive(true);
        tileList[id].transform.rotation = Quaternion.Euler(Vector3.zero);
        return tileList[id];
    }
	
    /// <summary>
    /// Returns a random inactive car without activating it, so a car AddCar fails to place stays
    /// free; it redraws until it finds one, so carList needs a free car.
    /// </summary>
    private GameObject getActiveRandomCar()
    {
        int id = 0;
        do
        {
            id = Random.Range(0, carList.Count);
        }
        while (carList[id].activeInHierarchy);
		
        return carList[id];
    }

    #region Tile Edit Function
	
	/// <summary>
	/// When the path is not empty, the list starts with the path's current last waypoint so the new
	/// run joins it. The count AddNewWaypoints returns becomes the third '_' field of the tile
	/// name, which MakeInActiveTile later uses to cut that many waypoints.
	/// </summary>
	private void addWaypoints(Transform tile)
    {
        Transform wayList = tile.Find("Waypoints");
        int count = splinePathWaypoints.path.Count;


        List<Transform> tempList = new List<Transform>();
        // combine waypoints, the first tile's first waypoint is ignored
        if (count > 0)
        {
            tempList.Add(splinePathWaypoints.transform.GetChild(count - 1));
        }

        for (int i = 0; i < wayList.childCount; i++)
        {
            if (count > 0 || i > 0)
            {
                tempList.Add(wayList.GetChild(i));
            }
        }

        wayList.gameObject.SetActive(false);

        int tempCount = splinePathWaypoints.AddNewWaypoints(tempList);
        tile.gameObject.name = tile.gameObject.name + "_" + tempCount.ToString();

    }

    /// <summary>
    /// Example: 'sea_base_line_up&amp;9_3_12' splits at '&amp;' into '9_3_12', whose third field
    /// gives 12 waypoints to destroy from the front of the path, where the oldest tile's points
    /// sit.
    /// </summary>
    private void MakeInActiveTile(Transform tile)
    {
        string[] tileName = tile.name.Split('&');
        string[] tileNumber = tileName[1].Split('_');

        int deletCount = int.Parse(tileNumber[2]);

        for (int i = 0; i < deletCount; i++)
        {
            Destroy( splinePathWaypoints.path[i].gameObject);
        }
        splinePathWaypoints.path.RemoveRange(0, deletCount);

        tile.gameObject.SetActive(false);

        for (int i = 0; i < splinePathWaypoints.path.Count; i++)
        {
            // Remaining waypoints are renumbered down by the same count, e.g. Waypoint_15 becomes
            // Waypoint_3 after 12 are cut; each name must be the prefix followed by an integer or
            // int.Parse throws.
            int nameNumber = int.Parse(splinePathWaypoints.path[i].gameObject.name.Substring(m_waypointPreName.Length));
            splinePathWaypoints.path[i].gameObject.name = m_waypointPreName + (nameNumber - deletCount).ToString();
        }

        // AI cars keep the same target under its new index, e.g. 20 becomes 8; cars whose target
        // was cut restart at 0.
        foreach (var carAI in AiCars.GetComponentsInChildren<AIDriverController>())
        {
            if (carAI.currentWaypoint >= deletCount)
            {
                carAI.currentWaypoint -= deletCount;
            }
            else
            {
                carAI.currentWaypoint = 0;
            }
        }

        backgroundPart.Remove(tile);
    }

    /// <summary>
    /// 다음 타일 구성
    /// </summary>
    /// <param name="first">
    /// First 1번째인지 확인하여 진입점 설정
    /// </param>
    private void AddRandomTile(bool first)
    {
        GameObject goTile = getActiveRandomTile(first);
        string[] tileName = goTile.name.Split('&');
		
		
		// The first tile sits at z = 400 * 0.24 = 96 with entry 6 and exit 0.
		if (first)
		{
			goTile.name = tileName[0] + "&6_0";
            goTile.transform.position = new Vector3(0, 0, tileSize * 0.24f);
		}
        else
        {
            // The last tile's exit code, the second '_' field after '&', sets where the new tile
            // goes: 0 places it at +z unrotated, 3 at +x turned 90 degrees, 6 at -z turned 180 and
            // 9 at -x turned 270.
            string[] lastTileName = backgroundPart.LastOrDefault().name.Split('&');
            string[] lastTileNumber = lastTileName[1].Split('_');

            // The second word of the prefab name picks the tile kind: 'base' tiles, the base
            // curves included, keep the exit code, while 'left' and 'right' corner tiles change
            // it.
            string[] tileWords = tileName[0].Split('_');
            Vector3 pos = backgroundPart.LastOrDefault().position;
            
            switch(tileWords[1])
            {
                case "base":
                    switch(lastTileNumber[1])
                    {
                        case "0" :
                        goTile.name = tileName[0] + "&6_0";
                        pos.z = backgroundPart.LastOrDefault().position.z + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "3" :
                        goTile.name = tileName[0] + "&9_3";
                        goTile.transform.rotation = Quaternion.Euler(0, 90, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "6" :
                        goTile.name = tileName[0] + "&0_6";
                        goTile.transform.rotation = Quaternion.Euler(0, 180, 0);
                        pos.z = backgroundPart.LastOrDefault().position.z - tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "9" :
                        goTile.name = tileName[0] + "&3_9";
                        goTile.transform.rotation = Quaternion.Euler(0, 270, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x - tileSize;
                        goTile.transform.position = pos;
                        break;
                    }
                break;

                // Example: after exit 3 (+x), a left tile exits at 0 (+z) and a right tile at 6
                // (-z); in every case the entry code is the side opposite the last exit.
                case "left":
                    switch(lastTileNumber[1])
                    {
                        case "0" :
                        goTile.name = tileName[0] + "&6_9";
                        pos.z = backgroundPart.LastOrDefault().position.z + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "3" :
                        goTile.name = tileName[0] + "&9_0";
                        goTile.transform.rotation = Quaternion.Euler(0, 90, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "6" :
                        goTile.name = tileName[0] + "&0_3";
                        goTile.transform.rotation = Quaternion.Euler(0, 180, 0);
                        pos.z = backgroundPart.LastOrDefault().position.z - tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "9" :
                        goTile.name = tileName[0] + "&3_6";
                        goTile.transform.rotation = Quaternion.Euler(0, 270, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x - tileSize;
                        goTile.transform.position = pos;
                        break;
                    }
                break;

                case "right":
                    switch(lastTileNumber[1])
                    {
                        case "0" :
                        goTile.name = tileName[0] + "&6_3";
                        pos.z = backgroundPart.LastOrDefault().position.z + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "3" :
                        goTile.name = tileName[0] + "&9_6";
                        goTile.transform.rotation = Quaternion.Euler(0, 90, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x + tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "6" :
                        goTile.name = tileName[0] + "&0_9";
                        goTile.transform.rotation = Quaternion.Euler(0, 180, 0);
                        pos.z = backgroundPart.LastOrDefault().position.z - tileSize;
                        goTile.transform.position = pos;
                        break;
                        
                        case "9" :
                        goTile.name = tileName[0] + "&3_0";
                        goTile.transform.rotation = Quaternion.Euler(0, 270, 0);
                        pos.x = backgroundPart.LastOrDefault().position.x - tileSize;
                        goTile.transform.position = pos;
                        break;
                    }
                break;
            }
        }

        backgroundPart.Add(goTile.transform);
        addWaypoints(goTile.transform);
    }
	
    void AddCar(bool start)
    {
        int index = 0;
		// A starting car goes on waypoint 1 to 5; a mid-race car goes 8 to 11 waypoints past the
		// player plus up to 5 more with speed, e.g. playerWaypoint 20 at 60% speed gives 31 to 34.
		if(start)
		{
			index = Random.Range(1, 6);
		}
		else
		{
			index = Random.Range(splinePathWaypoints.playerWaypoint + 8, splinePathWaypoints.playerWaypoint + 12) + (int)(carMain.speedPercent * 5f); 
		}
		
        GameObject goCar = getActiveRandomCar();

        AIDriverController controller = goCar.GetComponent<AIDriverController>();
        controller.carLane = Random.Range(1, 5);
        controller.WaypointSpeedoffset = Random.Range(-55, -60) + GameManager.Instance().mapType * 5 + carSpeedIncrease;
        // Steering state is cleared because the pooled car may still hold values from an earlier
        // use.
        controller.aiSteerAngle = 0;
        controller.currentAngle = 0;

        // Indices past the path end are clamped to its last waypoint, since the spawn point is
        // read as path[index - 1].
        if (index > splinePathWaypoints.path.Count)
        {
            index = splinePathWaypoints.path.Count;
        }
        controller.currentWaypoint = index;


        Transform spawnWaypoint = splinePathWaypoints.path[index - 1];
        Vector3 spawnPosition = spawnWaypoint.position + spawnWaypoint.rotation * Vector3.right * AIDriverController.laneOffset[controller.carLane - 1];

        // While the spot is taken, a new lane and waypoint are drawn, starting cars now from 4 to
        // 11; once tryCount passes 30 the car is left inactive in the pool.
        int tryCount = 1;
        while (existCarOnPos(spawnPosition, spawnWaypoint.rotation, controller))
        {
            tryCount++;

            controller.carLane = Random.Range(1, 5);
			if(start)
			{
				index = Random.Range(4, 12);
			}
			else
			{
	            index = Random.Range(splinePathWaypoints.playerWaypoint + 8, splinePathWaypoints.playerWaypoint + 12) + (int)(carMain.speedPercent * 5f); 
			}
            if (index > splinePathWaypoints.path.Count)
            {
                index = splinePathWaypoints.path.Count;
            }
            controller.currentWaypoint = index;

            spawnWaypoint = splinePathWaypoints.path[index - 1];
            spawnPosition = spawnWaypoint.position + spawnWaypoint.rotation * Vector3.right * AIDriverController.laneOffset[controller.carLane - 1];

            if (tryCount > 30)
            {
                return;
            }
        }

        goCar.SetActive(true);
        spawnPosition.y -= 0.2f;
        goCar.transform.position = spawnPosition;
        goCar.transform.rotation = spawnWaypoint.rotation;
		
		// if not first, make forward force
		if(!start)
		{
	        // A mid-race car has its control reset and old motion cleared, then gets an instant 8
	        // units per second along its forward axis regardless of mass.
	        goCar.GetComponent<CarControl>().InitControl();
	        goCar.transform.rigidbody.velocity = Vector3.zero;
	        goCar.transform.rigidbody.angularVelocity = Vector3.zero;
	        goCar.transform.rigidbody.AddForce(goCar.transform.forward * 8, ForceMode.VelocityChange);
		}
		
    }

    /// <summary>
    /// Probes from one car length ahead to 1.5 lengths behind the spawn point in steps of 3,
    /// casting a line down from 10.8 to 0.8 above it each time; any hit on visibleLayers means the
    /// spot is taken. With carLength 6 the steps are -6, -3, 0, 3 and 6.
    /// </summary>
    bool existCarOnPos(Vector3 startPos, Quaternion rotation, AIDriverController aIDriverController)
    {
        float length = aIDriverController.carLength;

        Vector3 verticalOffset = startPos;
        verticalOffset.y += 0.8f;

        for (int i = (int)(-length * 1.0f); i < (int)(length * 1.5f); i += 3)
        {
            Vector3 targetPoint1 = verticalOffset + rotation * Vector3.back * i;
            Vector3 targetPoint2 = targetPoint1;
            targetPoint2.y += 10;


            RaycastHit hit;
            // 1. 현재 차량과 다음차량사이에 트리거된 콜라이더가 있는지
            if (Physics.Linecast(targetPoint2, targetPoint1, out hit, aIDriverController.visibleLayers))
            {
                return true;
            }
        }
        return false;
    }

    #endregion
}
