// Builds MenuScene in code, as the Unity scene of that name holds it: the profile, the background
// worker, the menu's windows on a canvas with every field MenuScript reads and every button wired
// to its Click_ handler, the purchase window's IAP button, the character preview and the rate-app
// dialog. Art is a blank placeholder; the preview's heads and bodies carry a collider so that
// `show` lists the one the camera sees.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Host
{
    public static class MenuScene
    {
        /// <summary>
        /// Creates every object of the scene in one pass. Order matters only where a later step
        /// uses a variable declared earlier, as the main menu's Login and Register buttons do.
        /// </summary>
        public static void Build()
        {
            new GameObject("PlayerProfile", typeof(PlayerProfileScript));
            new GameObject("BackgroundWorker", typeof(BackgroundWorker));

            // The canvas has a null parent, so it is a root object.
            var canvas = Ui("Canvas", null).transform;
            // MenuScript sits on the canvas root, so every window below is a direct child of the
            // object that holds the references to it.
            var menu = canvas.gameObject.AddComponent<MenuScript>();

            // Main menu; Login and Register open their windows in its place.
            var main = Ui("MainMenu", canvas);
            menu.window_menu = main;
            Label(main, "Title", "Main menu", "Hauptmenü");
            Button(main, "Play", menu.Click_Menu_Play);
            Button(main, "Edit", menu.Click_Menu_EditPlayer);
            Button(main, "Credits", menu.Click_Credits_Show);
            Button(main, "Exit", menu.Click_Menu_Exit);
            // Button returns the Button component, and .gameObject hands MenuScript the object
            // itself, as is also done for proLabel.
            menu.proButton = Button(main, "GetPRO", menu.Click_GetPRO).gameObject;
            menu.proLabel = Label(main, "ProLabel", "PRO").gameObject;

            // Passing false leaves the window inactive from the start. Of the canvas's direct
            // children, only MainMenu and RateApp begin active.
            var login = Ui("LoginWindow", canvas, false);
            menu.window_login = login;
            Label(login, "Title", "Log in", "Anmelden");
            menu.login_email = Field(login, "Email");
            menu.login_password = Field(login, "Password");
            menu.login_remember = Toggle(login, "Remember");
            Button(login, "Login", menu.Click_Login_OK);
            Button(login, "Register", menu.Click_Login_Register);
            Button(login, "StayOffline", menu.Click_StayOffline);

            var register = Ui("RegisterWindow", canvas, false);
            menu.window_register = register;
            Label(register, "Title", "Register", "Registrieren");
            menu.register_email = Field(register, "Email");
            menu.register_name = Field(register, "Name");
            menu.register_password = Field(register, "Password");
            menu.register_password2 = Field(register, "Password2");
            menu.register_remember = Toggle(register, "Remember");
            Button(register, "Register", menu.Click_Register_OK);
            Button(register, "StayOffline", menu.Click_StayOffline);

            var activate = Ui("ActivationWindow", canvas, false);
            menu.window_activate = activate;
            Label(activate, "Title", "Enter the activation code from the email", "Gib den Aktivierungscode aus der E-Mail ein");
            menu.activation_code = Field(activate, "Code");
            Button(activate, "Activate", menu.Click_Activation_OK);
            Button(activate, "StayOffline", menu.Click_StayOffline);

            // These two buttons come after the windows because their lambdas capture login and
            // register. Being added last, they also follow Exit, GetPRO and ProLabel among
            // MainMenu's children, which is the order a walk over the children meets them.
            Button(main, "Login", () => { main.SetActive(false); login.SetActive(true); });
            Button(main, "Register", () => { main.SetActive(false); register.SetActive(true); });

            var edit = Ui("EditWindow", canvas, false);
            menu.window_edit = edit;
            Label(edit, "Title", "Edit character", "Figur bearbeiten");
            Button(edit, "HeadLeft", menu.Click_Edit_HeadL);
            Button(edit, "HeadRight", menu.Click_Edit_HeadR);
            Button(edit, "BodyLeft", menu.Click_Edit_BodyL);
            Button(edit, "BodyRight", menu.Click_Edit_BodyR);
            menu.edit_male = Toggle(edit, "Male");
            // Toggle.onValueChanged passes the toggle's new bool to the handler, and each gender
            // toggle gets its own listener.
            menu.edit_male.onValueChanged.AddListener(menu.Click_Edit_Gender);
            menu.edit_female = Toggle(edit, "Female");
            menu.edit_female.onValueChanged.AddListener(menu.Click_Edit_GenderFem);
            menu.edit_name = Field(edit, "Name");
            menu.proOnlyHead = Label(edit, "ProOnlyHead", "Head: PRO only", "Kopf: nur PRO").gameObject;
            menu.proOnlyBody = Label(edit, "ProOnlyBody", "Body: PRO only", "Körper: nur PRO").gameObject;
            menu.edit_confrm = Button(edit, "Apply", menu.Click_Edit_Apply).gameObject;

            var purchase = Ui("PurchaseWindow", canvas, false);
            menu.proPurchaseWindow = purchase;
            Label(purchase, "Text", "PRO version: all heads and bodies, multiplayer, no ads.", "PRO-Version: alle Köpfe und Körper, Mehrspieler, keine Werbung.");
            // The Buy button is created with no click handler. Its click is wired below to the
            // IAPButton's PurchaseProduct, once that component exists.
            var buy = Button(purchase, "Buy", null);
            var iap = buy.gameObject.AddComponent<IAPButton>();
            iap.productId = "proversion";
            // Both outcomes of the purchase report back to MenuScript through these two listeners.
            iap.onPurchaseComplete.AddListener(menu.IAP_OnPurchaseCompleted);
            iap.onPurchaseFailed.AddListener(menu.IAP_OnPurchaseFailed);
            buy.onClick.AddListener(iap.PurchaseProduct);
            Button(purchase, "Close", menu.Click_PurchaseWindow_Close);

            var credits = Ui("CreditsWindow", canvas, false);
            menu.creditsWindow = credits;
            Label(credits, "Text", "Credits: game, code and art by the game's makers.", "Mitwirkende: Spiel, Code und Grafik von den Machern des Spiels.");
            Button(credits, "Back", menu.Click_Credits_Close);

            var info = Ui("InfoDialog", canvas, false);
            menu.infoDialog = info;
            // The text is empty and has no German version, so no TextLocalizer is added. Until
            // MenuScript fills infoText, a walk that skips empty Text prints nothing for it.
            menu.infoText = Label(info, "InfoText", "");
            Button(info, "OK", menu.Click_Info_OK);

            // The loading indicator is its own inactive window on the canvas, holding only a
            // label.
            menu.loadingIndicator = Ui("Loading", canvas, false);
            Label(menu.loadingIndicator, "Text", "Loading...", "Lädt ...");

            // RateApp stays active while its RateDialog starts inactive. The three panels below
            // are created active, so they become visible in the hierarchy as soon as dialogWindow
            // is activated.
            var rate = Ui("RateApp", canvas).AddComponent<RateAppDialog>();
            rate.url_android = "https://apps.example/zombiegame/android";
            rate.url_ios = "https://apps.example/zombiegame/ios";
            rate.dialogWindow = Ui("RateDialog", rate.transform, false);
            rate.panelQuestion = Ui("QuestionPanel", rate.dialogWindow.transform);
            // RadLabel always gives its text a RADTextLoc, not the TextLocalizer that Label adds.
            RadLabel(rate.panelQuestion, "Do you like this game?", "Gefällt dir dieses Spiel?");
            Button(rate.panelQuestion, "Yes", rate.Click_Question_Yes);
            Button(rate.panelQuestion, "No", rate.Click_Question_No);
            rate.panelRate = Ui("RatePanel", rate.dialogWindow.transform);
            RadLabel(rate.panelRate, "Please rate it in the store.", "Bitte bewerte es im Store.");
            Button(rate.panelRate, "Rate", rate.Click_Rate);
            rate.panelMail = Ui("MailPanel", rate.dialogWindow.transform);
            RadLabel(rate.panelMail, "Tell us what to improve.", "Sag uns, was wir besser machen können.");
            Button(rate.panelMail, "Mail", rate.Click_Mail);
            // Cancel sits on the dialog window itself, outside all three panels.
            Button(rate.dialogWindow, "Cancel", rate.Click_Cancel);

            // The preview: a camera on the character; the active head and body are what it sees.
            var preview = new GameObject("Preview");
            // The preview is a root object of its own, not placed under the canvas.
            menu.previewScene = preview;
            var camera = new GameObject("PreviewCamera", typeof(Camera));
            // The MainCamera tag makes Camera.main return this camera, and Program.Show measures
            // what is on screen from it.
            camera.tag = "MainCamera";
            camera.transform.SetParent(preview.transform);
            // With no rotation the camera looks along +z. From (0, 1.3, -3) it faces the character
            // at the origin, whose heads sit at height 1.6 and bodies at 1.
            camera.transform.position = new Vector3(0, 1.3f, -3);
            var character = new GameObject("Character");
            character.transform.SetParent(preview.transform);
            var model = character.AddComponent<CharacterModelScript>();
            menu.playerModel = model;
            // The out arguments are CharacterModelScript's own fields. Model therefore fills
            // heads_male, bodies_male and weaponSlot_Male directly while returning the model's
            // root object.
            model.model_male = Model(character, "Male", out model.heads_male, out model.bodies_male, out model.weaponSlot_Male);
            model.model_female = Model(character, "Female", out model.heads_female, out model.bodies_female, out model.weaponSlot_Female);
            // The weapon list is an empty array rather than null.
            model.weaponPrefabs = new GameObject[0];
        }

        /// <summary>
        /// Every UI object gets a RectTransform. SetParent with worldPositionStays false keeps its
        /// local position at zero under the parent, and a null parent leaves it at the root.
        /// </summary>
        static GameObject Ui(string name, Transform parent, bool active = true)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            // The object is deactivated after parenting, so it and all its children count as
            // inactive in the hierarchy until it is activated.
            if (!active) go.SetActive(false);
            return go;
        }

        /// <summary>
        /// A German text is stored in a new TextLocalizer's text_DE only when one is given. With
        /// null, the label carries only its English text.
        /// </summary>
        static Text Label(GameObject parent, string name, string text, string german = null)
        {
            var label = Ui(name, parent.transform).AddComponent<Text>();
            label.text = text;
            if (german != null) label.gameObject.AddComponent<TextLocalizer>().text_DE = german;
            return label;
        }

        static void RadLabel(GameObject parent, string text, string german)
        {
            var label = Ui("Text", parent.transform).AddComponent<Text>();
            label.text = text;
            label.gameObject.AddComponent<RADTextLoc>().text_DE = german;
        }

        /// <summary>
        /// A null onClick leaves the button without a listener, for the caller to wire itself, as
        /// the Buy button is.
        /// </summary>
        static Button Button(GameObject parent, string name, UnityAction onClick)
        {
            var button = Ui(name, parent.transform).AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        static InputField Field(GameObject parent, string name)
        {
            return Ui(name, parent.transform).AddComponent<InputField>();
        }

        static Toggle Toggle(GameObject parent, string name)
        {
            return Ui(name, parent.transform).AddComponent<Toggle>();
        }

        /// <summary>A model with 8 heads and 8 bodies (6 and 7 are PRO only) and a weapon slot.</summary>
        static GameObject Model(GameObject character, string gender, out GameObject[] heads, out GameObject[] bodies, out Transform weaponSlot)
        {
            // The Animator sits on the model root, and the parts and the weapon slot are its
            // children.
            var model = new GameObject(gender, typeof(Animator));
            model.transform.SetParent(character.transform);
            heads = new GameObject[8];
            bodies = new GameObject[8];
            // Parts are named by gender and index: for gender Male and i = 3, this gives MaleHead3
            // and MaleBody3. All eight heads share one spot, as do all eight bodies.
            for (int i = 0; i < 8; i++)
            {
                heads[i] = Part(model, gender + "Head" + i, 1.6f);
                bodies[i] = Part(model, gender + "Body" + i, 1f);
            }
            weaponSlot = new GameObject("WeaponSlot").transform;
            weaponSlot.SetParent(model.transform);
            return model;
        }

        static GameObject Part(GameObject model, string name, float height)
        {
            // The BoxCollider is what lets a part be listed as an object the camera sees. The part
            // is placed by world position, which equals its local one here because the model and
            // character both sit at the origin.
            var part = new GameObject(name, typeof(BoxCollider));
            part.transform.SetParent(model.transform);
            part.transform.position = new Vector3(0, height, 0);
            return part;
        }
    }
}
