/*
 * Drives the main menu scene. On start it loads saved server prefs, restores the pro flag from
 * PlayerPrefs, and shows the menu with the profile's character in the preview. Button handlers
 * switch which window object is active. Login, registration and activation each check the form,
 * turn on the loading indicator and call a MasterServer async method; its callback hides the
 * indicator and then either saves prefs and moves on or shows the info dialog. The edit window
 * changes the preview model directly and copies it into PlayerProfile.current only on Apply. Each
 * frame Update sets the pro-only warnings and labels from PlayerProfileScript.PRO_VERSION and
 * polls the store for a pro receipt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Purchasing;

public class MenuScript : MonoBehaviour {

	//VERSION + IAP
	public GameObject proLabel, proButton;
	public GameObject proPurchaseWindow;

	//Credits
	public GameObject creditsWindow;

	//WINDOWS
	//Login Dialog
	public GameObject window_login;
	public InputField login_email, login_password;
	public Toggle login_remember;

	//Register Dialog
	public GameObject window_register;
	public InputField register_email,register_name, register_password, register_password2;
	public Toggle register_remember;

	//Edit Dialog
	public Toggle edit_male, edit_female;
	public InputField edit_name;
	public GameObject edit_confrm;

	//Activation Dialog
	public GameObject window_activate;
	public InputField activation_code;

	//Menu Dialog
	public GameObject window_menu;

	//EDIT
	public GameObject window_edit;
	public GameObject previewScene;
	public GameObject loadingIndicator;
	public GameObject infoDialog;
	public Text infoText;
	public GameObject proOnlyHead, proOnlyBody;

	public CharacterModelScript playerModel;

	/// <summary>
	/// Being static, the value outlives scene loads; startMainMenu reads it, clears it, and then
	/// opens the purchase window once if the player is not pro.
	/// </summary>
	public static bool shodProDialogOnStart = false;

	// Use this for initialization
	void Start () {
		MasterServer.LoadPrefs ();
		// The pro flag is restored before startMainMenu because that method checks PRO_VERSION to
		// decide whether to open the purchase window.
		IAP_RestoreProVersion ();
		startMainMenu();
	}

	void Update () {
		// Escape only acts in the edit window and returns to the menu without writing the
		// preview's changes to the profile.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (window_edit.activeSelf)
			{
				window_edit.SetActive(false);
				window_menu.SetActive(true);
			}
		}
		
		// Heads and bodies with an index above 5 are pro-only. For example, a non-pro player who
		// picks head 6 sees the warning, and the confirm button is hidden, so that look cannot be
		// applied.
		proOnlyHead.SetActive (window_edit.activeSelf && !PlayerProfileScript.PRO_VERSION && playerModel.headIndex > 5);
		proOnlyBody.SetActive (window_edit.activeSelf && !PlayerProfileScript.PRO_VERSION && playerModel.bodyIndex > 5);
		edit_confrm.SetActive (!proOnlyBody.activeSelf && !proOnlyHead.activeSelf);
		proLabel.SetActive (PlayerProfileScript.PRO_VERSION);
		proButton.SetActive (!PlayerProfileScript.PRO_VERSION);

		// Runs every frame; it returns at once when the player is already pro.
		IAP_Update ();
	}

	///WINDOW FUNCS
	//Info
	public void showInfo(string text)
	{
		infoText.text = text;
		infoDialog.SetActive (true);
	}

	public void Click_Info_OK()
	{
		infoDialog.SetActive (false);
	}

	public void Click_StayOffline()
	{
		startMainMenu ();
	}

	//Login
	public void Click_Login_OK()
	{
		string email = login_email.text;
		string password = login_password.text;
		bool rememberMe = login_remember.isOn;

		// Both fields only have to be non-empty; the email format is not checked here.
		if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(password)) {

			loadingIndicator.SetActive (true);

			// The callback hides the indicator in both cases. Prefs are saved and the menu is
			// opened only on success.
			MasterServer.LoginAsync(email, password, rememberMe, delegate (bool result) {
				loadingIndicator.SetActive(false);
				if (result) {
					MasterServer.SavePrefs();
					window_login.SetActive(false);
					Debug.Log("Logged In: SUCCESS!");
					startMainMenu();
				} else {
					Debug.Log("Logged In: FAIL!");
					showInfo("Login failed.\n\nYour email/password is invalid or the connection to the server could not be established.");
				}
			});
		}
		else
		{ 
			Debug.Log("INVALID INPUT!");
			showInfo("Invalid input.\nPlease fill out the form correctly.");
		}
	}

	public void Click_Login_Register()
	{
		window_login.SetActive(false);
		window_register.SetActive(true);
		window_activate.SetActive(false);
	}

	//Register
	public void Click_Register_OK()
	{
		string email = register_email.text;
		string name = register_name.text;
		string pw = register_password.text;
		string pw2 = register_password2.text;
		bool rememberMe = register_remember.isOn;

		// The two passwords must match exactly; a mismatch gets the same generic invalid-input
		// message as an empty field.
		if (!string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(pw) && pw == pw2) {

			loadingIndicator.SetActive (true);

			MasterServer.RegisterAccountAsync(email, name, pw, rememberMe, delegate (bool result) {
				loadingIndicator.SetActive(false);
				if (result) {
					MasterServer.SavePrefs();
					window_register.SetActive(false);
					// Success opens the activation window instead of the menu; on this path the
					// menu opens only after Click_Activation_OK succeeds.
					window_activate.SetActive(true);
					Debug.Log("Register: SUCCESS!");
				} else {
					Debug.Log("Register: FAIL!");
					showInfo("Registration failed.\n\nYour input is invalid or the connection to the server could not be established.");
				}
			});
		}
		else
		{   
			Debug.Log("INVALID INPUT!");
			showInfo("Invalid input.\nPlease fill out the form correctly.");
		}
	}

	public void Click_Activation_OK()
	{
		string code = activation_code.text;

		if (!string.IsNullOrEmpty(code)) {

			loadingIndicator.SetActive (true);

			MasterServer.ActivateAccountAsync(code, delegate (bool result) {
				loadingIndicator.SetActive(false);
				if (result) {
					MasterServer.SavePrefs();
					window_activate.SetActive(false);
					Debug.Log("Activate: SUCCESS!");
					startMainMenu();
				} else {
					Debug.Log("Activate: FAIL!");
					showInfo("Activation failed.\n\nYour input is invalid or the connection to the server could not be established.");
				}
			});
		}
		else
		{     
			Debug.Log("INVALID INPUT!");
			showInfo("Invalid input.\nPlease fill out the form correctly.");
		}
	}


	//Menu
	public void startMainMenu()
	{
		// Copies the saved look into the preview model, so any edits left unapplied in the edit
		// window are undone whenever the menu is restarted.
		playerModel.gender = PlayerProfile.current.gender;
		playerModel.headIndex = PlayerProfile.current.headType;
		playerModel.bodyIndex = PlayerProfile.current.bodyType;

		window_login.SetActive(false);
		window_register.SetActive(false);
		window_activate.SetActive(false);
		window_menu.SetActive(true);
		previewScene.SetActive(true);

		// A pending pro request wins. The rate dialog is considered only when no request was
		// pending and more than 60 seconds of real time have passed since start.
		if (shodProDialogOnStart) {
			shodProDialogOnStart = false;
			if (!PlayerProfileScript.PRO_VERSION) {
				Click_GetPRO ();
			}
		} else if (Time.realtimeSinceStartup > 60) {
			RateAppDialog.ShowDialogOnce (.5f);
		}
	}

	public void Click_Menu_Play()
	{
		loadingIndicator.SetActive (true);

		window_login.SetActive(false);
		window_register.SetActive(false);
		window_activate.SetActive(false);
		window_menu.SetActive(false);

		// The windows are hidden, but the loading indicator stays on while GameScene loads in the
		// background.
		SceneManager.LoadSceneAsync("GameScene");
	}

	public void Click_Menu_EditPlayer()
	{
		window_login.SetActive(false);
		window_register.SetActive(false);
		window_activate.SetActive(false);
		window_menu.SetActive(false);

		window_edit.SetActive(true);

		// Both toggles are set from the saved gender and the name field from the saved name. The
		// preview keeps whatever head and body it currently shows.
		edit_male.isOn = PlayerProfile.current.gender == CharacterGender.Male;
		edit_female.isOn = PlayerProfile.current.gender == CharacterGender.Female;
		edit_name.text = PlayerProfile.current.name;

	}

	public void Click_Menu_Exit()
	{
		window_login.SetActive(false);
		window_register.SetActive(false);
		window_activate.SetActive(false);
		window_menu.SetActive(false);

		Application.Quit();

	}

	//Edit
	public void Click_Edit_HeadL(){
		// Only the preview changes; Update's pro checks read the new index, and the profile is
		// written in Click_Edit_Apply.
		playerModel.headIndex --;
	}

	public void Click_Edit_HeadR(){
		playerModel.headIndex ++;
	}

	public void Click_Edit_BodyL(){
		playerModel.bodyIndex --;
	}

	public void Click_Edit_BodyR(){
		playerModel.bodyIndex ++;
	}


	public void Click_Edit_Gender(bool male)
	{
		// The two toggles mirror each other: setting one sets the other to the opposite, so the
		// model's gender follows whichever toggle changed last.
		edit_female.isOn = !male;
		playerModel.gender = male ? CharacterGender.Male : CharacterGender.Female;
	}

	public void Click_Edit_GenderFem(bool female)
	{
		edit_male.isOn = !female;
		playerModel.gender = female ? CharacterGender.Female : CharacterGender.Male;
	}

	public void Click_Edit_Apply(){
		PlayerProfile.current.gender = playerModel.gender;
		PlayerProfile.current.headType = playerModel.headIndex;
		PlayerProfile.current.bodyType = playerModel.bodyIndex;
		PlayerProfile.current.name = edit_name.text;
		// The profile is persisted before the edit window closes back to the menu.
		PlayerProfile.current.Save ();

		window_edit.SetActive(false);
		window_menu.SetActive(true);

	}

	public void Click_GetPRO(){
		proPurchaseWindow.SetActive (true);
	}

	public void Click_PurchaseWindow_Close()
	{
		proPurchaseWindow.SetActive (false);
	}

	public void Click_Credits_Show(){
		creditsWindow.SetActive (true);
	}

	public void Click_Credits_Close()
	{
		creditsWindow.SetActive (false);
	}

	/*IAP***************************************************************************************************/

	public void IAP_RestoreProVersion()
	{
		// Any stored value above zero counts as pro; a missing key reads as 0.
		PlayerProfileScript.PRO_VERSION = PlayerPrefs.GetInt ("PRO_VERSION", 0) > 0;
	}

	public void IAP_Update()
	{
		if (PlayerProfileScript.PRO_VERSION)
			return;

		// The check runs only once the store manager and its controller exist. A product that has
		// a receipt is treated as bought.
		IAPButton.IAPButtonStoreManager IAPManager = IAPButton.IAPButtonStoreManager.Instance;
		if (IAPManager != null && IAPManager.StoreController != null)
		{
			Product product = IAPManager.GetProduct ("proversion");
			if (product != null && product.hasReceipt)
				IAP_OnPurchaseCompleted (product);
		}
	}

	public void IAP_OnPurchaseCompleted(Product product)
	{
		proPurchaseWindow.SetActive (false);
		// Writes the flag, then reads it back through IAP_RestoreProVersion, so PRO_VERSION comes
		// from the stored value; 100 passes the greater-than-zero test.
		PlayerPrefs.SetInt ("PRO_VERSION", 100);
		PlayerPrefs.Save ();

		IAP_RestoreProVersion ();
	}

	public void IAP_OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		proPurchaseWindow.SetActive (false);
		// The name of the failure reason enum is shown as the dialog text.
		showInfo (failureReason.ToString ());
	}
}
