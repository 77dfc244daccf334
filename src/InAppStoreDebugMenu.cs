/*
 * Initializes the in-app store on start and shuts it down on application quit. While the cheat GUI
 * is visible, it draws two buttons that purchase fixed product IDs and one label per store product
 * showing whether that product was purchased.
 */
using UnityEngine;
using TordeRel.InAppStore;
using TordeRel;

public class InAppStoreDebugMenu : MonoBehaviour 
{
	
	void Start () 
	{
		InAppStore.Initialize();	
	}
	
	void OnApplicationQuit()
	{
		InAppStore.DeInitialize();
	}
	
	void Update () 
	{
	
	}
	
	
	void OnGUI()
	{
		if(!Cheat.Instance.isGuiVisible)
			return;
		
		if(GUI.Button(new Rect(30, 30, 150, 100), "Buy LevelPack"))
		{
			InAppStore.Purchase("LevelPack");
		}
		
		if(GUI.Button(new Rect(200, 30, 150, 100), "Buy TestProduct"))
		{
			InAppStore.Purchase("TestProduct");
		}
		

		for(int i=0; i<InAppStore.instance.products.Length;i++)
		{
			string labelone = "";
			
			if(InAppStore.instance.products[i].purchased)
			{
				labelone = InAppStore.instance.products[i].productID + ": PURCHASED";
			}
			else
			{
				labelone = InAppStore.instance.products[i].productID + ": NOT PURCHASED";
			}
			
			// Labels are stacked 30 pixels apart starting at y=150, so the third product (i=2) is
			// drawn at y=210.
			GUI.Label(new Rect(30, 150 + i *30, 150, 30),labelone);
		}
	}
}
