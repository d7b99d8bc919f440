using UnityEngine;

/// <summary>
/// The map screen: picks GameManager.mapType among the open maps and starts the race.
/// </summary>
public class MapScene : MonoBehaviour {
	public Loading loading;
	
	// Lock images over maps 0..3, shown while the map is closed.
	public GameObject[] locks;
	
	void Start () {
		GameManager.Instance().Bg_sound("Sounds/bgm/bgm_robby");
		
		for(int i = 0; i < locks.Length; i++)
		{
			if(locks[i] != null)
				locks[i].SetActive(!IsOpen(i));
		}
	}
	
	// Bit n of mapPurchase is set when map n may be played.
	bool IsOpen(int map)
	{
		return (GameManager.Instance().mapPurchase & (1 << map)) != 0;
	}
	
	void btnClick( GameObject obj)
	{
		// Once a scene is loading, further clicks are ignored.
		if(loading.gameObject.activeInHierarchy)
			return;
		
		switch(obj.name)
		{
		case "Map0":
		case "Map1":
		case "Map2":
		case "Map3":
			int map = obj.name[3] - '0';
			// A locked map (its lock shown since Start) starts nothing.
			if(!IsOpen(map))
				break;
			GameManager.Instance().mapType = map;
			loading.NextScene = "Game";
			loading.gameObject.SetActive(true);
			break;
			
		case "Back":
			loading.NextScene = "Garage";
			loading.gameObject.SetActive(true);
			break;
		}
	}
}
