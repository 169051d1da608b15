using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Provides login options to game.
/// </summary>
public class LoginView : MonoBehaviour {
    /// <summary>
    /// Placeholder put into the password field when a remember-me token is stored. PerformFullLogin
    /// compares the field against it to send the stored token instead of the field text, so it must
    /// differ from any real password.
    /// </summary>
    private static string REMEMBER_ME = "___QWE93655FOO!@#";

    /// <summary>
    /// CallServer appends the endpoint name ("authenticate", "userexists", "newaccount") directly,
    /// so this must end with a slash.
    /// </summary>
    private const string LOGIN_URL = "https://account.game.example/api/";

    /// <summary>
    /// The login error.
    /// </summary>
    public Text error;

    /// <summary>
    /// The email field.
    /// </summary>
    public InputField emailField;

    /// <summary>
    /// The email or username field (only used when creating an account)
    /// </summary>
    public InputField emailOrUsernameField;

    /// <summary>
    /// The password field.
    /// </summary>
    public InputField passwordField;

    /// <summary>
    /// The sign up button.
    /// </summary>
    public Button signup;

    /// <summary>
    /// The forgot button.
    /// </summary>
    public Button forgot;

    /// <summary>
    /// The login button.
    /// </summary>
    public Button login;

    /// <summary>
    /// The create account in game button.
    /// </summary>
    public Button createAccountInGame;

    /// <summary>
    /// The logging in label.
    /// </summary>
    public Text loggingIn;

    /// <summary>
    /// Was this screen already active last frame?
    /// </summary>
    bool wasAlreadyActive = false;

    /// <summary>
    /// Whether the login is full (asks for password and return options to create an account / reset password)
    /// or quick (only asks for username)
    /// </summary>
    bool fullLogin = true;

    /// <summary>
    /// Whether account can be created in-program.
    /// </summary>
    bool AllowCreateAccountInGame = !PlatformUtil.IsDesktop();

    /// <summary>
    /// Clears the error and reports the installation once.
    /// </summary>
    private void Start() {
        string alreadyReported = PlayerPrefs.GetString(PlayerPrefsKeys.InstallationReported);
        error.text = string.Empty;
        // PlayerPrefs.GetString returns an empty string for a missing key, so a missing or empty
        // value both mean the installation has not been reported.
        if (alreadyReported == null || alreadyReported.Length == 0) {
            AnalyticsReporter.ReportProgramInstalled();
            PlayerPrefs.SetString(PlayerPrefsKeys.InstallationReported, "true");
            // Saved at once so that a crash before the next automatic save does not report the
            // installation again.
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Moves focus on screen to password box
    /// </summary>
    private void FocusPasswordField() {
        // Focus is moved only on desktop.
        if (PlatformUtil.IsDesktop()) {
            GUIEventSystem.SetFocus(passwordField);
        }
    }

    /// <summary>
    /// Called once per frame in this screen
    /// </summary>
    void LateUpdate() {
        if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.Login) {
            // ImmediatePlay starts offline play with a forced second player, and only while the
            // login screen is showing.
            if (Input.GetButtonDown("ImmediatePlay")) {
                PlayOfflineInternal(true);
            }
        }
    }

    /// <summary>
    /// Called the first frame we land on this screen
    /// </summary>
    void FirstFrameOnScreen() {
        // Resets the layout each time the screen is entered, since SignUp or
        // OnCheckExistingUserResponse may have left the create-account controls showing.
        ShowFullLogin(true);
        emailOrUsernameField.gameObject.SetActive(false);
        createAccountInGame.gameObject.SetActive(false);
        login.gameObject.SetActive(true);
        string lastEmailUsed = PlayerPrefs.GetString(PlayerPrefsKeys.UserLastEmailUsed);
        if (lastEmailUsed != null && lastEmailUsed.Length > 0) {
            // User has used this computer before. Default to last settings
            emailField.text = lastEmailUsed;
            // The placeholder marks that the stored token should be used. The real token never
            // goes into the field.
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.RememberMeToken)) {
                passwordField.text = REMEMBER_ME;
            } else {
                passwordField.text = string.Empty;
            }
            FocusPasswordField();
        } else {
            // This is the first time this user launches the program. Go straight to account creation, if possible
            if (AllowCreateAccountInGame) {
                // On first launch the quick form (username only) is shown when in-game account
                // creation is allowed.
                ShowFullLogin(false);
            }
        }
    }

    private void ShowFullLogin(bool active) {
        // Login reads this flag to choose between the password login and the username existence
        // check.
        fullLogin = active;
        passwordField.gameObject.SetActive(active);
        signup.gameObject.SetActive(active);
        forgot.gameObject.SetActive(active);
    }

    /// <summary>
    /// Updates this instance. Do not show this login screen if already logged in.
    /// </summary>
    void Update() {
        if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.Login) {
            transform.GetChild(0).gameObject.SetActive(true);

            // The setup runs once per visit. The flag is cleared when leaving the screen, so
            // coming back runs it again.
            if (!wasAlreadyActive) {
                FirstFrameOnScreen();
            }
            wasAlreadyActive = true;

            // keep error text only while nothing pressed
            if (Input.anyKeyDown) {
                error.text = string.Empty;
            }

            // Runs after the error is cleared above, so an error set by Login stays until the next
            // key press.
            if (Input.GetKeyUp(KeyCode.Return)) {
                Login();
            }
        } else {
            transform.GetChild(0).gameObject.SetActive(false);
            wasAlreadyActive = false;
        }
        // Checked on every screen. Clearing the user and switching to Login makes the next Update
        // show the login screen and rerun the setup.
        if (UserManager.Instance.mainUser != null && !UserManager.Instance.mainUser.IsValid()) {
            // Log out automatically
            UserManager.instance.mainUser = null;
            GlobalModel.getInstance().menuModel.screen = MenuModel.Screen.Login;
        }
    }

    /// <summary>
    /// Event - Forgot password pressed.
    /// </summary>
    public void ForgotPassword() {
        Application.OpenURL("https://account.game.example/forgot");
    }

    /// <summary>
    /// Event - Sign up new account pressed.
    /// </summary>
    public void SignUp() {
        if (AllowCreateAccountInGame) {
            ShowFullLogin(false);
            emailField.text = string.Empty;
            emailOrUsernameField.text = string.Empty;
            // In sign-up mode emailField holds the username and emailOrUsernameField holds the
            // email, as the placeholders below say.
            emailOrUsernameField.gameObject.SetActive(true);
            createAccountInGame.gameObject.SetActive(true);
            login.gameObject.SetActive(false);
            ((Text)emailField.placeholder).text = "Enter desired username";
            ((Text)emailOrUsernameField.placeholder).text = "Enter your email";
        } else {
            Application.OpenURL("https://account.game.example/signup");
        }
    }

    /// <summary>
    /// Opens the gravity force 20 homepage.
    /// </summary>
    public void OpenHomePage() {
        Application.OpenURL("http://game.example/");
    }

    /// <summary>
    /// Play offline
    /// </summary>
    public void PlayOffline() {
        PlayOfflineInternal(false);
    }

    public void PlayOfflineInternal(bool forceAddSecondPlayer) {
        // The offline id is the device id plus "lp1", e.g. "abc" becomes "abclp1".
        string id = DeviceId.Get() + "lp1";
        UserManager.Instance.mainUser = new GfUser(id);
        // Offline mode is set and the levels are reset before the offline menu index is reloaded.
        ResourceLoaderUtils.SetOfflineMode(true);
        GlobalModel.getInstance().menuModel.ResetAvailableLevels();
        ResourceLoaderUtils.ReloadIndexMenuJsonOffline();
        MenuSingleton.instance.loginController.PlayOffline(id, "Player 1", forceAddSecondPlayer);
    }

    /// <summary>
    /// Perform login.
    /// </summary>
    public void Login() {
        // While the logging-in label is visible, presses are ignored, so Return and the button
        // cannot start a second password login.
        if (!loggingIn.gameObject.activeSelf) {
            if (emailField.text.Length == 0) {
                error.text = "Enter username or email";
                return;
            }

            if (fullLogin) {
                PerformFullLogin();
            } else {
                PerformCheckExistingUser();
            }
        }
    }

    /// <summary>
    /// Calls the login server.
    /// </summary>
    /// <returns>
    /// The response from the login server.
    /// </returns>
    /// <param name='form'>
    /// The form for request.
    /// </param>
    IEnumerator CallServer(string username, WWWForm form, string api, string name, Action<Dictionary<string, object>> resultHandler) {
        error.text = string.Empty;
        Debug.Log("Making request to login server... time is " + Time.time);
        float timeBeforeLoginRequest = Time.time;
        WWW www = new WWW(LOGIN_URL + api, form);

        int retries = 0;
        // Phase one is up to 12 waits of 0.4 s (4.8 s), adding one dot each. Phase two adds 0.4 s
        // and a "?", then up to 14 waits of 0.5 s (7 s). That makes about 12.2 s before a timeout.
        while (retries < 12 && !www.isDone) {
            yield return new WaitForSeconds(.4f);
            loggingIn.text += ".";
            retries++;
        }

        if (!www.isDone) {
            yield return new WaitForSeconds(.4f);
            loggingIn.text += "?";
            retries = 0;
            while (retries < 14 && !www.isDone) {
                yield return new WaitForSeconds(.5f);
                retries++;
            }
        }

        float timeAfterLoginRequest = Time.time;
        loggingIn.text = string.Empty;
        loggingIn.gameObject.SetActive(false);
        if (!www.isDone) {
            Debug.Log("Login server timed out at time " + Time.time);
            error.text = name + " timeout; please try again";
            AnalyticsReporter.ReportLoginTimeout(username, timeAfterLoginRequest - timeBeforeLoginRequest);
        } else if (www.error != null) {
            // The error body is expected to be a JSON list whose first element has "msg". A null
            // list or a missing key throws, and the catch leaves the error text empty.
            if (www.text != null && www.text.Length > 0) {
                try {
                    List<object> list = MiniJSON.Json.Deserialize(www.text) as List<object>;
                    Dictionary<string, object> responseDictionary = list[0] as Dictionary<string, object>;
                    error.text = responseDictionary["msg"] as string;
                } catch (Exception) {
                    Debug.LogWarning(name + " failed and cannot parse json response");
                }
            }
            // Falls back to a generic message when the body gave none. The text was cleared at the
            // start of this method.
            if (error.text.Equals(string.Empty)) {
                error.text = name + " failed";
                Debug.LogWarning(name + " failed: " + www.error);
            }
            AnalyticsReporter.ReportLoginFailed(username, timeAfterLoginRequest - timeBeforeLoginRequest);
        } else {
            error.text = string.Empty;
            Debug.Log(name + ": Login server success reply at " + Time.time);
            AnalyticsReporter.ReportLoginSucceeded(username, timeAfterLoginRequest - timeBeforeLoginRequest);
            // A successful reply must be a JSON object, and it is passed to the handler as is.
            Dictionary<string, object> responseDictionary = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
            resultHandler(responseDictionary);
        }
        // Reached on timeout, failure and success alike.
        login.interactable = true;
    }

    #region Handling with both email and username entered

    private bool IsEmail(string str) {
        // Any text containing "@" counts as an email, e.g. "a@b".
        return str.Contains("@");
    }

    public void OnCreateAccountInGameClicked() {
        string emailFieldText = emailField.text.Trim();
        string emailOrUsernameFieldText = emailOrUsernameField.text.Trim();
        if (emailFieldText.Length == 0 || emailOrUsernameFieldText.Length == 0) {
            error.text = "Enter both username and email";
            return;
        }
        // Exactly one of the two fields must contain "@". Either order is accepted, and both or
        // neither is rejected.
        if (IsEmail(emailFieldText) && !IsEmail(emailOrUsernameFieldText)) {
            StartCoroutine(CreateAccountInGame(emailFieldText, emailOrUsernameFieldText));
        } else if (!IsEmail(emailFieldText) && IsEmail(emailOrUsernameFieldText)) {
            StartCoroutine(CreateAccountInGame(emailOrUsernameFieldText, emailFieldText));
        } else {
            error.text = "Enter both username and email";
            return;
        }
    }

    IEnumerator CreateAccountInGame(string email, string username) {
        WWWForm form = new WWWForm();
        form.AddField("username", username);
        form.AddField("email", email);
        form.AddField("device_id", DeviceId.Get());
        // The CallServer enumerator is returned rather than yielded, so StartCoroutine runs it
        // directly. A created account is handled like a login.
        return CallServer(username, form, "newaccount", "Create account", OnLoginResponse);
    }

    #endregion

    #region Handling with only username entered

    private void PerformCheckExistingUser() {
        StartCoroutine(CheckExistingUser(emailField.text));
    }

    IEnumerator CheckExistingUser(string emailOrUsername) {
        WWWForm form = new WWWForm();
        string username = emailOrUsername.Trim();
        form.AddField("username", username);
        return CallServer(username, form, "userexists", "Login", OnCheckExistingUserResponse);
    }

    private void OnCheckExistingUserResponse(Dictionary<string, object> response) {
        string type = response["type"] as string;
        // The reply must contain "exists" as a bool, or this cast throws.
        bool exists = (bool)response["exists"];
        if (exists) {
            // Show full login
            this.ShowFullLogin(true);
        } else {
            // Username does not exist
            emailOrUsernameField.gameObject.SetActive(true);
            ((Text)emailOrUsernameField.placeholder).text = "email".Equals(type) ? "Enter desired username" : "Enter your email";
            createAccountInGame.gameObject.SetActive(true);
            login.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Actual logging in

    private void PerformFullLogin() {
        if (passwordField.text.Length == 0) {
            error.text = "Enter password";
            return;
        }
        loggingIn.text = "Logging in";
        loggingIn.gameObject.SetActive(true);

        string lastEmailUsed = PlayerPrefs.GetString(PlayerPrefsKeys.UserLastEmailUsed);
        // The token is used only while the email still equals the last name that logged in
        // successfully.
        if (passwordField.text.Equals(REMEMBER_ME) && emailField.text.Equals(lastEmailUsed)) {
            // Logging in with "remember me" token
            StartCoroutine(Login(DeviceId.Get(), PlayerPrefs.GetString(PlayerPrefsKeys.RememberMeToken), true));
        } else {
            // Login with username / email + password
            StartCoroutine(Login(emailField.text, passwordField.text, false));
        }
    }

    /// <summary>
    /// Logs into account
    /// </summary>
    IEnumerator Login(string email, string passwordInputbox, bool usingRememberMeToken) {
        WWWForm form = new WWWForm();
        string username = email.Trim();
        // The password is trimmed too, so leading and trailing spaces are never sent.
        string password = passwordInputbox.Trim();
        form.AddField("username", username);
        form.AddField("password", password);
        // Token login sends the device id as username and the token as password, and adds no
        // device_id field.
        if (usingRememberMeToken) {
            form.AddField("type", "rememberMe");
        } else {
            form.AddField("device_id", DeviceId.Get());
        }
        return CallServer(username, form, "authenticate", "Login", OnLoginResponse);
    }

    #endregion

    private void OnLoginResponse(Dictionary<string, object> response) {
        // MiniJSON parses whole numbers as long, so this cast needs an integer value.
        long expiresInMinutes = (long)response["expiresInMinutes"];
        GfUser user = new GfUser(response["access_token"] as string, response["id_token"] as string, response["userId"] as string, response["username"] as string, expiresInMinutes);
        if (user != null && user.userId != null && user.username != null) {
            UserManager.Instance.mainUser = user;
            // save player preferences
            PlayerPrefs.SetString(PlayerPrefsKeys.UserLastEmailUsed, user.username);
            // The stored token is replaced only when the reply contains one.
            if (response.ContainsKey("remember_me_token")) {
                PlayerPrefs.SetString(PlayerPrefsKeys.RememberMeToken, response["remember_me_token"] as string);
            }
            PlayerPrefs.Save();
            // Online mode is set and the levels are reset before the online index reload starts.
            ResourceLoaderUtils.SetOfflineMode(false);
            GlobalModel.getInstance().menuModel.ResetAvailableLevels();
            StartCoroutine(ResourceLoaderUtils.ReloadIndexMenuJsonOnlineCoroutine());
            MenuSingleton.instance.loginController.PlayOnline(user.userId, user.username);
        } else {
            error.text = "Login OK but response error";
        }
    }
}
