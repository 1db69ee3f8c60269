/*
 * Debug menu that wires a fixed set of buttons to test actions, such as a purchase-style flow with
 * clouds and a modal, leaderboard and sign-in calls, rate-us and hello. It also fills a grid with
 * one button per public field of the window catalogue, and each of these opens that window. Start
 * does all the wiring, and SetUpItems builds the grid buttons by cloning the hello button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Chui;

public class CheatMenu : MonoBehaviour {

	public PetButton loginByGPS;
	public PetButton lotterystart;
	public PetButton Purchased;
	public PetButton Canceled;
	public PetButton showLeader;
	public PetButton Item_Unvailable;
	public GridLayout itemsGrid;
	public PetButton rateUs;
	public PetButton hello;
	public PetButton hideDevOptions;
	
	
	public void Start () {

		hideDevOptions.OnClicked.Set((TouchInfo ti)=>{
			_.windowManager.CloseWindow(this.gameObject);
			_.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().HideCheat();
			return true;
		});

		// Shows the clouds with touch enabled and opens a modal in front of them. Confirming the
		// modal hides the clouds, closes every window and opens a fresh mini game window.
		Purchased.OnClicked.Set((TouchInfo ti)=>{
			
			_.windowManager.cloudTransition.ShowClouds();
			_.windowManager.cloudTransition.EnableTouchInput(true);
			
			ModalPopup modalPopup = _.windowManager.OpenWindow(_.WindowsCatalogue.modalPopup).GetComponent<ModalPopup>();
			modalPopup.MoveBeforeClouds();
			modalPopup.Init(_.lockit.Get("unlock_new_pet_modal",_.language,"Yeti"),()=>{
				
				_.windowManager.cloudTransition.HideClouds();
				_.windowManager.CloseAllWindows();
				_.windowManager.cloudTransition.EnableTouchInput(true);
				
				MiniGameWindow miniGameWindow = _.windowManager.OpenWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>();
				miniGameWindow.Init();	
			} );
			
			// The show callback does nothing; the hide callback re-enables touch once the clouds
			// have finished leaving.
			_.windowManager.cloudTransition.SetCloudsAnimationEndEvents(()=>{},()=>{
				_.windowManager.cloudTransition.EnableTouchInput(true);
			});
			return true;
		});

		Canceled.OnClicked.Set((TouchInfo ti)=>{
			return true;
		});

		// Leaderboard and sign-in buttons are optional and are wired only when assigned. The other
		// buttons are used without a check.
		if(showLeader != null){

			showLeader.OnClicked.Set((TouchInfo ti)=>{
				UnityEngine.Social.ShowLeaderboardUI ();
				return true;
			});
		}

		if(loginByGPS != null){
			
			loginByGPS.OnClicked.Set((TouchInfo ti)=>{

				Debug.LogError("Authed?: "+UnityEngine.Social.localUser.authenticated);
				UnityEngine.Social.localUser.Authenticate((bool success) => {
					Debug.LogError("Auth sucess");
				});

				return true;
			});
		}

		// Each cell is reported as 180x180, and positioning goes through the AnchoredWidget rather
		// than the transform.
		itemsGrid.SetUpArray(SetUpItems(),(GameObject item) => new Vector2(180,180),
                                       (GameObject item, Vector3 position) => {item.GetComponent<Chui.AnchoredWidget>().SetLocalPosition(position);},
                                       new Vector2(0.5f,0.5f),
                                       0.3f);

		rateUs.OnClicked.Set((ti)=>{
			_.windowManager.CloseWindow(gameObject);
			_.windowManager.OpenWindow(_.WindowsCatalogue.rateUsPopup);
			return true;
		});

		hello.OnClicked.Set((ti)=>{
			_.windowManager.CloseWindow(gameObject);
			_.windowManager.GetOpenedWindow(_.WindowsCatalogue.miniGameWindow).GetComponent<MiniGameWindow>().SayHello();
			
			return true;
		});
	}

	public GameObject[] SetUpItems(){
		// Reflection over the catalogue's public fields gives one button per field, so adding a
		// field to the catalogue adds a button here.
		System.Reflection.FieldInfo[] fields = _.WindowsCatalogue.GetType().GetFields();

		List<GameObject> objects = new List<GameObject> ();
		for(int i = 0; i < fields.Length ; i++){
			
			GameObject instance = Instantiate(hello.gameObject);
			instance.transform.parent = transform;
			instance.transform.localScale = Vector3.one;
			AnchoredWidget anchoredWidget = instance.GetComponent<AnchoredWidget>();
			anchoredWidget.Width = 300;

			instance.GetComponent<PetButton>().SetText( fields[i].Name);
			objects.Add(instance);

			// Keeps the cloned button's local position but sets z to -20.
			anchoredWidget.SetLocalPosition(instance.transform.localPosition.getWithZ( -20));

			instance.name = instance.name + "_" + i;

			// A copy is needed because the lambda would otherwise capture the shared loop variable
			// and read fields.Length at click time.
			int j = i;
			instance.GetComponent<PetButton>().OnClicked.Set((ti)=>{
				CloseMe();
				// Each field's value is cast to WindowsCatalogue.Window, so every public catalogue
				// field must hold that type.
				_.windowManager.OpenWindow((WindowsCatalogue.Window)fields[j].GetValue(_.WindowsCatalogue));
				return true;
			});

		}
		return objects.ToArray();
	}

	/// <summary>
	/// Returns the shirt material names found in that folder under Application.dataPath, without
	/// extension, and skips Unity .meta files.
	/// </summary>
	public static List<string> getAllPosibleShirts(){
		List<string> files = new List<string> (Directory.GetFiles (Application.dataPath + "/Bundles/Content/Models/SharedItems/Materials/shirts"));
		List<string> niceNames = new List<string> ();
		for(int i = 0 ; i < files.Count ; i++){
			if(files[i].EndsWith("meta"))
				continue;
			niceNames.Add(Path.GetFileNameWithoutExtension(files[i]));
		}
		return niceNames;
	}

	public void CloseMe(){
		_.windowManager.CloseWindow (this);
	}
}
