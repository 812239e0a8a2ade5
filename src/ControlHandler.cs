using UnityEngine;

public class ControlHandler : MonoBehaviour
{
    // Use this for initialization

    void Start()
    {
        self = this;
    }

    public static void hideBottomControls()
    {
        ControlHandler.hideControls(true);
    }

    //reccursive set active
    public static void subSet(UIJoystick j, bool inActive)
    {
        if (j != null)
        {
            subSet(j.gameObject, inActive);
        }
        else
        {
            Debug.Log("ControlHandler:: Attempted subSet on null object");
        }
    }

    //reccursive set active
    public static void subSet(GameObject go, bool inActive)
    {
        if (go != null)
        {
            UIJoystick uij = go.GetComponent<UIJoystick>();
            if (uij != null)
            {
                uij.enabled = inActive;
            }

            UISprite us = go.GetComponent<UISprite>();
            if (us != null)
            {
                us.enabled = inActive;
            }
            foreach (Transform t in go.transform)
            {
                subSet(t.gameObject, inActive);
            }
        }
        else
        {
            Debug.Log("ControlHandler:: Attempted subSet on null object");
        }
    }

    //call this to disable control buttons
    public static void hideControls(bool defaultMode = true)
    {
        if (self != null)
        {
            self.btnUp.gameObject.SetActive(false);
            self.btnDown.gameObject.SetActive(false);
            self.btnLeft.gameObject.SetActive(false);
            self.btnRight.gameObject.SetActive(false);
            self.btnThrottle.gameObject.SetActive(false);
            self.btnBrake.gameObject.SetActive(false);

            subSet(self.joystick, false);
            subSet(self.throttleStick, false);

            self.btnRestart.gameObject.SetActive(false);
            self.btnOptions.gameObject.SetActive(false);
            self.btnSiren_on.gameObject.SetActive(false);
            self.btnSiren_off.gameObject.SetActive(false);
            self.carButtonHolder.SetActive(false);
            self.btn_Chat.SetActive(false);
            self.switch_tilt_on.gameObject.SetActive(false);
            self.switch_tilt_off.gameObject.SetActive(false);
            self.switch_plane_on.gameObject.SetActive(false);
            self.switch_plane_off.gameObject.SetActive(false);

            self.camButton.gameObject.SetActive(false);

            self.btn_fire.gameObject.SetActive(false);

            self.txt_top_middle.gameObject.SetActive(false);
            self.txt_top_left.gameObject.SetActive(false);
            self.txt_top_right.gameObject.SetActive(false);

            self.btnRotLeft.gameObject.SetActive(false);
            self.btnRotRight.gameObject.SetActive(false);

            self.btnRotLeft2.gameObject.SetActive(false);
            self.btnRotRight2.gameObject.SetActive(false);

            self.btnOtherBrake.gameObject.SetActive(false);
            self.btnOtherOver.gameObject.SetActive(false);

            self.readyingMessage.gameObject.SetActive(false);

            self.advertObject.gameObject.SetActive(false);
            self.advertCloseObject.gameObject.SetActive(false);

            if (defaultMode)
            {
                Instructor.hideAll();
                hideControlDialogue();
            }
        }
    }

    public static void showControlDialogue()
    {
    }

    public static void hideControlDialogue()
    {
    }

    //call this to enable control buttons
    public static void showControls(bool defaultMode = true)
    {
        if (self != null)
        {
            if (Persistent.analogue)
            {
                bool isDrive = isDriving();
                self.btnRotLeft.gameObject.SetActive(!isDrive);
                self.btnRotRight.gameObject.SetActive(!isDrive);

                self.btnOtherBrake.gameObject.SetActive(false);
                self.btnOtherOver.gameObject.SetActive(false);

                subSet(self.joystick, !tilt_enabled);
                subSet(self.throttleStick, true);
            }
            else
            {
                self.btnUp.gameObject.SetActive(true);
                self.btnDown.gameObject.SetActive(true);
                self.btnLeft.gameObject.SetActive(!tilt_enabled);
                self.btnRight.gameObject.SetActive(!tilt_enabled);
                self.btnThrottle.gameObject.SetActive(false);
                self.btnBrake.gameObject.SetActive(false);
            }

            self.btnRestart.gameObject.SetActive(true);
            self.btnOptions.gameObject.SetActive(true);
            self.btnSiren_on.gameObject.SetActive(siren_enabled);
            self.btnSiren_off.gameObject.SetActive(!siren_enabled);

            self.btn_Chat.SetActive(false);

            self.camButton.gameObject.SetActive(true);
            self.carButtonHolder.SetActive(true);


            self.readyingMessage.gameObject.SetActive(false);

            self.advertObject.gameObject.SetActive(false);
            self.advertCloseObject.gameObject.SetActive(false);

            if (defaultMode)
            {
                if (camIndex != 1)
                {
                    self.setCamText(0);
                }

                setForward(true);
                setLeftie(right_enabled, true);
                osPlaneAmount = 0f;
                osPlaneTarg = 0f;
            }
            else
            {
                setLeftie(right_enabled, false);
                setForward(gear_forwards);
            }
        }
    }

    void setCamText(int inIndex = 0)
    {
        camIndex = inIndex%2;

        if (camIndex == 0)
        {
            camAngleIndex = 0;
            if (Motorcycle_Controller.playerCar != null)
            {
                Motorcycle_Controller.playerCar.toggleCabin();
            }
        }

        if (camIndex == 1)
        {
            camAngleIndex = 0;
            if (Motorcycle_Controller.playerCar != null)
            {
                Motorcycle_Controller.playerCar.toggleCabin();
            }
        }

        if (camIndex == 2)
        {
            camAngleIndex = 1;
        }

        if (camIndex == 3)
        {
            camAngleIndex = 2;
        }

        if (camIndex == 4)
        {
            camAngleIndex = 3;
        }


        switch (camIndex)
        {
            default:
            camText.text = "Camera:\nRear";
                break;

            case 1:
                camText.text = "Camera:\nPilot";
                break;

            case 2:
                camText.text = "Camera:\nRight";
                break;

            case 3:
                camText.text = "Camera:\nFront";
                break;

            case 4:
                camText.text = "Camera:\nLeft";
                break;

        }

        CameraFollow2D.orbitOffset = camAngleIndex * 90;
        CameraFollow2D.instantUpdate();

    }

    public static void setLeftText(string inValue)
    {
        if (self.txt_top_left != null)
        {
            if (inValue != string.Empty)
            {
                if (!self.txt_top_left.gameObject.activeSelf)
                {
                    self.txt_top_left.gameObject.SetActive(true);
                }
                self.txt_top_left.text = inValue;
            }
            else
            {
                if (self.txt_top_left.gameObject.activeSelf)
                {
                    self.txt_top_left.gameObject.SetActive(false);
                }
            }
        }
    }

    public static void setMiddleText(string inValue)
    {
        if (self.txt_top_middle != null)
        {
            if (inValue != string.Empty)
            {
                if (!self.txt_top_middle.gameObject.activeSelf)
                {
                    self.txt_top_middle.gameObject.SetActive(true);
                }
                self.txt_top_middle.text = inValue;
            }
            else
            {
                if (self.txt_top_middle.gameObject.activeSelf)
                {
                    self.txt_top_middle.gameObject.SetActive(false);
                }
            }
        }
    }

    public static void setRightText(string inValue)
    {
        if (self.txt_top_right != null)
        {
            if (inValue != string.Empty)
            {
                if (!self.txt_top_right.gameObject.activeSelf)
                {
                    self.txt_top_right.gameObject.SetActive(true);
                }
                self.txt_top_right.text = inValue;
            }
            else
            {
                if (self.txt_top_right.gameObject.activeSelf)
                {
                    self.txt_top_right.gameObject.SetActive(false);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        upDown = false;
        downDown = false;
        leftDown = false;
        rightDown = false;
        throttleDown = false;
        brakeDown = false;
        specialBrake = false;
        rotLeftDown = false;
        rotRightDown = false;

        vertAmount = 0f;
        horzAmount = 0f;
        throttleAmount = 0f;

        if (LevelManager.playing && Motorcycle_Controller.self != null)
        {
            if (!Persistent.analogue)
            {
                if (btnUp.anyFingersOver())
                {
                    upDown = true;
                }

                if (btnDown.anyFingersOver())
                {
                    downDown = true;
                }

                if (btnLeft.anyFingersOver())
                {
                    leftDown = true;
                }

                if (btnRight.anyFingersOver())
                {
                    rightDown = true;
                }

                if (btnThrottle.anyFingersOver())
                {
                    throttleDown = true;
                }

                if (btnBrake.anyFingersOver())
                {
                    brakeDown = true;
                }
            }

            if (Persistent.inEditor || (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer))
            {
                if (UnityEngine.Input.GetKeyUp(KeyCode.K))
                {
                    Game_Scavenge.timeLeft = 2;
                }

                if (UnityEngine.Input.GetKeyUp(KeyCode.L))
                {
                    Game_Scavenge.timeLeft = 2000;
                }
            }

            if ((UnityEngine.Input.GetKey(KeyCode.DownArrow)) || (UnityEngine.Input.GetKey(KeyCode.S)))
            {
                downDown = true;
            }

            if ((UnityEngine.Input.GetKey(KeyCode.UpArrow)) || (UnityEngine.Input.GetKey(KeyCode.W)))
            {
                upDown = true;
            }

            if (Input.GetAxisRaw("AnalogueTriggers") < -0.1f)
            {
                upDown = true;
            }

            if (Input.GetAxisRaw("AnalogueTriggers") > 0.45f)
            {
                downDown = true;
            }



            if ((Input.GetAxisRaw("CamStick") < -0.24f) || (Input.GetAxisRaw("CamStick") > 0.24f))
            {
                CameraFollow2D.orbitOffset -= Input.GetAxisRaw("CamStick");
                CameraFollow2D.orbitAutoResetCountdown = 50;
            }


            //gamepad buttons for maingame actions
            
            if (Input.GetKey(KeyCode.JoystickButton0))
            {
                upDown = true;
            }

            if (Input.GetKey(KeyCode.JoystickButton2))
            {
                downDown = true;
            }

            if (Input.GetKey(KeyCode.JoystickButton1))
            {
                specialBrake = true;
            }

            if (Input.GetKeyUp(KeyCode.JoystickButton3))
            {
                CameraFollow2D.orbitOffset = 0f;
                if (Motorcycle_Controller.self != null)
                {
                    Motorcycle_Controller.self.toggleCabin();
                }

            }


            if ((UnityEngine.Input.GetKey(KeyCode.LeftArrow)) || (Input.GetAxisRaw("Horizontal") < 0))
            {
                leftDown = true;
            }

            if ((UnityEngine.Input.GetKey(KeyCode.RightArrow)) || (Input.GetAxisRaw("Horizontal") > 0))
            {
                rightDown = true;
            }

            if (Input.GetAxisRaw("Horizontal") != 0f)
            {
                horzAmount = Mathf.Abs(Input.GetAxisRaw("Horizontal"));
            }

            if (UnityEngine.Input.GetKey(KeyCode.Q))
            {
                rotLeftDown = true;
            }

            if (UnityEngine.Input.GetKey(KeyCode.E))
            {
                rotRightDown = true;
            }

            if (btnRotLeft.anyFingersOver(false))
            {
                rotLeftDown = true;
            }

            if (btnRotRight.anyFingersOver(false))
            {
                rotRightDown = true;
            }

            if (btnRotLeft2.anyFingersOver(false))
            {
                rotLeftDown = true;
            }

            if (btnRotRight2.anyFingersOver(false))
            {
                rotRightDown = true;
            }




            if (btnOtherBrake.anyFingersOver(false) || UnityEngine.Input.GetKey(KeyCode.Space) || UnityEngine.Input.GetKey(KeyCode.LeftShift))
            {
                if (!Instructor.isBusy || Game_Tutorial.force_brake)
                {
#if !UNITY_IPHONE
                    if (joystick.posx == 0f && joystick.posy == 0f)
#endif
                    {
                        specialBrake = true;
                        upDown = true;
                    }
                }
            }

            bool btnOtherBrakeActive = btnUp.isActiveAndEnabled && Motorcycle_Controller.playerCar.isGrounded;
            if (Game_Tutorial.force_brake)
            {
                btnOtherBrakeActive = true;
            }

            if (btnOtherBrake.gameObject.activeSelf != btnOtherBrakeActive)
            {
                btnOtherBrake.gameObject.SetActive(btnOtherBrakeActive);
            }

            bool btnOtherOverActive = btnOtherBrakeActive && specialBrake;
            if (btnOtherOver.activeSelf != btnOtherOverActive)
            {
                btnOtherOver.SetActive(btnOtherOverActive);
            }


            if (!Persistent.isMobile())
            {
                if (UnityEngine.Input.GetButton("Jump"))
                {
                    throttleDown = true;
                    throttleStick.pushup(false);
                }

                if (UnityEngine.Input.GetButton("Fire2"))
                {
                    brakeDown = true;
                    throttleStick.reset();
                }

                if (osplane_enabled && !Persistent.isMobile())
                {
                    if (UnityEngine.Input.GetButton("Fire1"))
                    {
                        brakeDown = false;
                        throttleDown = true;
                        throttleStick.pushup(true);
                    }
                }
            }

            if (upDown || downDown)
            {
                vertAmount = 1f;
            }

            if (leftDown || rightDown)
            {
                if (horzAmount == 0)
                {
                    horzAmount = 1f;
                }
            }

            if (throttleDown)
            {
                throttleAmount = 1f;
            }

            if (brakeDown)
            {
                throttleAmount = 1f;
            }


            if (!Persistent.analogue)
            {
                float tiltH = 0.04f;
                if (tilt_enabled)
                {
                    if (TiltQuat.self.xPos < -tiltH)
                    {
                        leftDown = true;
                    }

                    if (TiltQuat.self.xPos > tiltH)
                    {
                        rightDown = true;
                    }

                    if (TiltQuat.self.xPos < -tiltH)
                    {
                        horzAmount = Mathf.Abs(TiltQuat.self.xPos);
                    }

                    if (TiltQuat.self.xPos > tiltH)
                    {
                        horzAmount = Mathf.Abs(TiltQuat.self.xPos);
                    }
                }

                if (vertAmount > 1f)
                {
                    vertAmount = 1;
                }

                if (horzAmount > 1f)
                {
                    horzAmount = 1;
                }
            }



            if (Persistent.analogue)
            {
                float deadzone = 0.08f;
                {

                    if (joystick.posx < -deadzone)
                    {
                        leftDown = true;
                    }

                    if (joystick.posx > deadzone)
                    {
                        rightDown = true;
                    }

                    if (joystick.posy < -deadzone)
                    {
                        downDown = true;
                    }

                    if (joystick.posy > deadzone)
                    {
                        upDown = true;
                    }

                    if (joystick.posx < -deadzone)
                    {
                        horzAmount = Mathf.Abs(joystick.posx);
                    }

                    if (joystick.posx > deadzone)
                    {
                        horzAmount = Mathf.Abs(joystick.posx);
                    }


                    if (joystick.posy < -deadzone)
                    {
                        vertAmount = Mathf.Abs(joystick.posy);
                    }

                    if (joystick.posy > deadzone)
                    {
                        vertAmount = Mathf.Abs(joystick.posy);
                    }





                    float tiltV = 0.08f;
                    float tiltH = 0.04f;
                    if (tilt_enabled)
                    {
                        if (TiltQuat.self.xPos < -tiltH)
                        {
                            leftDown = true;
                        }

                        if (TiltQuat.self.xPos > tiltH)
                        {
                            rightDown = true;
                        }

                        if (TiltQuat.self.yPos < -tiltV)
                        {
                            downDown = true;
                        }

                        if (TiltQuat.self.yPos > tiltV)
                        {
                            upDown = true;
                        }

                        if (TiltQuat.self.xPos < -tiltH)
                        {
                            horzAmount = Mathf.Abs(TiltQuat.self.xPos);
                        }

                        if (TiltQuat.self.xPos > tiltH)
                        {
                            horzAmount = Mathf.Abs(TiltQuat.self.xPos);
                        }

                        if (TiltQuat.self.yPos < -tiltV)
                        {
                            vertAmount = Mathf.Abs(TiltQuat.self.yPos);
                        }

                        if (TiltQuat.self.yPos > tiltV)
                        {
                            vertAmount = Mathf.Abs(TiltQuat.self.yPos);
                        }
                    }

                    if (throttleStick.posy > -0.84)
                    {
                        if (gear_forwards)
                        {
                            throttleDown = true;
                        }

                        if (!gear_forwards)
                        {
                            brakeDown = true;
                        }

                        throttleAmount = getThrottleAmount();
                    }

                }

                if (vertAmount > 1f)
                {
                    vertAmount = 1;
                }

                if (horzAmount > 1f)
                {
                    horzAmount = 1;
                }

                bool isDrive = isDriving();

                if (!isDrive)
                {

                    if (horzAmount < 0.2f)
                    {
                        leftDown = false;
                        rightDown = false;
                        horzAmount = 0f;
                    }

                    if (vertAmount < 0.2f)
                    {
                        upDown = false;
                        downDown = false;
                        vertAmount = 0f;
                    }
                }


            }

            if (specialBrake == false)
            {
                gear_forwards = true;
            }
        }

        if (camButton.clicked())
        {
            if (PlayerPrefs.GetInt("camClicked", 0) == 0)
            {
                PlayerPrefs.SetInt("camClicked", 1);
                Persistent.Toast("Driver view activated!");
            }

            setCamText(camIndex + 1);
        }

        if (btnSiren_on.clicked())
        {
            siren_enabled = false;
            btnSiren_on.gameObject.SetActive(false);
            btnSiren_off.gameObject.SetActive(true);
        }

        if (btnSiren_off.clicked())
        {
            siren_enabled = true;
            btnSiren_on.gameObject.SetActive(true);
            btnSiren_off.gameObject.SetActive(false);
        }

        // set default forward
        if (LevelManager.currentLevelID > 0 && Motorcycle_Controller.self != null && Motorcycle_Controller.self.goodToGo)
        {
            if (!Motorcycle_Controller.self && !Motorcycle_Controller.self.goodToGo)
            {
                setForward(true);
            }
        }

        if (upDown || 
           downDown || 
           leftDown || 
           rightDown || 
           throttleDown || 
           brakeDown || 
           specialBrake || 
           Persistent.inEditor ||
           UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer
           )
        {
            lastKeyTime = 0f;
        }

        else if (Game_Scavenge.active || Game_Gather.active)
        {

            if (!NetplayManager.inFinishedMultiplayerGame && Motorcycle_Controller.self != null && Motorcycle_Controller.self.goodToGo && LevelManager.playing)
            {
                // don't allow boot in finished ingame menu

                if (!Moo_LevelPassed.isShowing)
                {
                    lastKeyTime += Time.deltaTime;
                    if (lastKeyTime > 110)
                    {
                        lastKeyTime = 0f;
                        Moo_Netplay.errorBooted = true;
                        ControlHandler.buttonPressed("global_exit");
                    }
                }
            }
        }

        frameCount++;
        lastSpecialBrake = specialBrake;
    }

    public float lastKeyTime = 0;

    public static void toggleGrass()
    {
        if (lastGrass == null)
        {
            lastGrass = GameObject.Find("Model");
        }

        if (lastGrass != null)
        {

            lastGrass.renderer.enabled = !lastGrass.renderer.enabled;
        }
    }

    public static GameObject lastGrass;

    public static void switchCar(int inID)
    {
        RaceManager.setPlayerCharacter(inID);


        RaceManager.resetVehicle();

        //this forcibly updates who is who in the netplay multiplayer
        if (NetplayManager.inMultiplayerGame && PhotonNetwork.playerList.Length > 1)
        {
            Moo_Netplay.reconnectToRoom();
        }
        else
        {
            LevelManager.LoadLevel(0);
        }
    }

    public static void buttonPressed(string inString)
    {
        if (!Persistent.isPausedForHint)
        {
            if (inString == "global_car1")
            {
                switchCar(0);
            }

            if (inString == "global_car2")
            {
                switchCar(1);
            }

            if (inString == "global_car3")
            {
                switchCar(2);
            }

            if (inString == "global_car4")
            {
                switchCar(3);
            }

            if (inString == "global_car5")
            {
                switchCar(4);
            }

            if (inString == "global_car6")
            {
                switchCar(5);
            }

            if (inString == "global_car7")
            {
                switchCar(6);
            }

            if (inString == "global_car8")
            {
                switchCar(7);
            }

            if (inString == "global_interstitial")
            {
                AdHandler.showInterstitial(false);
            }

            if (inString == "global_recover")
            {
                toggleGrass();

                if (Motorcycle_Controller.playerCar != null)
                {
                    Motorcycle_Controller.playerCar.setRollDegrees(0f);
                    Motorcycle_Controller.playerCar.GetComponent<CarDamage>().DoTempBounce();

                }
            }


            if (inString == "global_restart" || inString == "global_retry")
            {
                LevelManager.restartLevel();
            }


            if (inString == "global_exit")
            {
                if (PhotonNetwork.inRoom || PhotonNetwork.insideLobby)
                {
                    NetplayManager.disconnect();
                    Moo_Netplay.show();
                }
                else
                {
                    Moo_Intro.show();
                }
            }


            if (inString == "global_options")
            {
                Moo_PauseMenu.show(Moo_VSelect.isShowing || Moo_Intro.isShowing);
            }

            if (inString == "global_touch" || inString == "global_tap")
            {
                controlSchemeWasChosen = true;
                showControls(false);
            }

            if (inString == "global_tilt")
            {
                controlSchemeWasChosen = true;
                showControls(false);
            }

            if (inString == "global_radar")
            {
                GameObject go = null;

                go = GameObject.Find("CAM_Skybox");
                if (go != null)
                {
                    go.SetActive(false);
                }

                go = GameObject.Find("CAM_Main");
                if (go != null)
                {
                    go.SetActive(false);
                }
            }

            if (inString == "global_finish")
            {
                if (Persistent.inEditor)
                {
                    LevelManager.LevelComplete();                   
                }
            }
        }

        if (inString == "global_moregames")
        {
            GoogleAnalytics.LogEvent("MoreGames button Click:" + LevelManager.currentLevelID.ToString());
            Application.OpenURL(StaticBits.moreGamesURL);
        }


        if (inString == "global_debug_3")
        {
            GameObject go = GameObject.Find("GoogleIABEventListener");
            if (go != null)
            {
                GameObject.DestroyImmediate(go);
            }
        }
    }

    public static void resetJoysticks()
    {
        if (self.throttleStick != null)
        {
            self.throttleStick.reset();
        }

        if (self.joystick != null)
        {
            self.joystick.reset();
        }
        


        throttleAmount = 0f;
        horzAmount = 0f;
        vertAmount = 0f;
        osPlaneAmount = 0f;
        osPlaneTarg = 0f;
        throttleDown = false;
        brakeDown = false;
        upDown = false;
        downDown = false;
        leftDown = false;
        rightDown = false;
    }

    public static float getThrottleAmount()
    {
        float ret = self.throttleStick.posy; // max +1 min -1

        ret ++; // max 2 min 0
        ret *= 0.5f; // max 1 min 0
        ret = Mathf.Abs(ret); // max 1 min 0

        return ret;
    }

    public static void clearMe()
    {
        if (self != null)
        {
            ControlHandler.hideControls(true);
        }

    }

    public static void update_switches()
    {
        if (self != null)
        {
            setForward(true);
            setLeftie(right_enabled, true);
        }

    }

    //set gearbox
    public static void setForward(bool isForward = true)
    {
        if (self != null)
        {
            gear_forwards = isForward;
        }
    }

    public static bool osplane_enabled = false;
    //set osplane aka vtol mode AND default mode aka parking lot
    public static void setOsPlane(bool isPlaneMode = false, bool defaultMode = true)
    {
        if (self != null)
        {
            osplane_enabled = isPlaneMode;

            if (isPlaneMode)
            {
                osPlaneTarg = 1f;
                self.setCamText(0);
            }
            else
            {
                osPlaneTarg = 0f;
                self.setCamText(0);
            }

            if (Instructor.self != null && Instructor.self.textCount == -1 && isPlaneMode)
            {
                Instructor.setText("Aeroplane Mode " + TT.blue("Enabled"));
            }


        }
    }

    public static bool gear_forwards = true;
    public static bool siren_enabled = true;
    public static bool right_enabled = true;

    //set control layout
    public static void setLeftie(bool isRightHanded = true, bool defaultMode = true)
    {
        if (self != null)
        {
            right_enabled = isRightHanded;
            PlayerPrefs.SetInt("right_enabled", right_enabled? 1 : 0);
            PlayerPrefs.Save();
            if (right_enabled)
            {
                GoogleAnalytics.LogEvent("Control: User chose Normal Controls");
                self.joystick.GetComponent<UISwitchable>().setSwitched(true);
                self.throttleStick.GetComponent<UISwitchable>().setSwitched(true);
                self.btnOtherBrake.GetComponent<UISwitchable>().setSwitched(true);
                self.btnOtherOver.GetComponent<UISwitchable>().setSwitched(true);
                self.btnUp.GetComponent<UISwitchable>().setSwitched(true);
                self.btnDown.GetComponent<UISwitchable>().setSwitched(true);
                self.leftRightSwitcher.setSwitched(true);
                self.btnThrottle.GetComponent<UISwitchable>().setSwitched(true);
                self.btnBrake.GetComponent<UISwitchable>().setSwitched(true);
            }
            else
            {
                GoogleAnalytics.LogEvent("Control: User chose Reversed Controls");
                self.joystick.GetComponent<UISwitchable>().setSwitched(false);
                self.throttleStick.GetComponent<UISwitchable>().setSwitched(false);
                self.btnOtherBrake.GetComponent<UISwitchable>().setSwitched(false);
                self.btnOtherOver.GetComponent<UISwitchable>().setSwitched(false);
                self.btnUp.GetComponent<UISwitchable>().setSwitched(false);
                self.btnDown.GetComponent<UISwitchable>().setSwitched(false);
                self.leftRightSwitcher.setSwitched(false);
                self.btnThrottle.GetComponent<UISwitchable>().setSwitched(false);
                self.btnBrake.GetComponent<UISwitchable>().setSwitched(false);
            }
        }
    }

    public static bool tilt_enabled = true;

    //control scheme tilt versus touch
    public static void setTilt(bool isTilt = true, bool defaultMode = true)
    {
        if (self != null)
        {
            tilt_enabled = isTilt;
            PlayerPrefs.SetInt("tilt_enabled", isTilt ? 1 : 0);
            PlayerPrefs.Save();
            self.switch_tilt_on.gameObject.SetActive(false);
            self.switch_tilt_off.gameObject.SetActive(false);


            if (defaultMode && Instructor.self != null && Instructor.self.textCount == -1)
            {
                if (isTilt)
                {
                    Instructor.setText("Tilt Controls " + TT.blue("Enabled"));
                }
                else
                {
                    Instructor.setText("Tilt Controls " + TT.red("Disabled"));
                }
            }

            if (tilt_enabled)
            {
                GoogleAnalytics.LogEvent("Control: User chose Tilt.");
            }
            else
            {
                GoogleAnalytics.LogEvent("Control: User chose Touch.");
            }
            
            if (LevelManager.playing || LevelManager.loading)
            {
                subSet(self.joystick, !( isTilt));
            }

            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            iPhoneSettings.screenCanDarken = false;

        }
    }

    static bool isDriving()
    {
        return false;
    }

    static int camIndex = 0;

    static int camAngleIndex = 0;

    static bool last_fDown = false;

    public static bool launchButtonPushed()
    {
        bool launchPressed = false;
        bool bLaunch = Input.GetKey(KeyCode.F);
        if (bLaunch && !last_fDown)
        {
            launchPressed = true;
        }
        last_fDown = bLaunch;

        if (self.shakeStick.wasShaken)
        {
            return true;
        }

        if (self.btn_fire.anyFingersOver(false) && !self.joystick.fingerDown)
        {
            return true;
        }
        return launchPressed;
    }

    public static bool controlSchemeWasChosen = false;

    public static ControlHandler self;

    public static bool upDown = false;
    public static bool downDown = false;
    public static bool leftDown = false;
    public static bool rightDown = false;
    public static bool throttleDown = false;
    public static bool brakeDown = false;
    public static bool specialBrake = false;
    public static bool lastSpecialBrake = false;
    public static bool rotLeftDown = false;
    public static bool rotRightDown = false;

    public static float vertAmount = 0f;
    public static float horzAmount = 0f;
    public static float throttleAmount = 0f;
    public static float osPlaneAmount = 0f;
    public static float osPlaneTarg = 0f;


    //buttons
    public MooClick btnUp;
    public MooClick btnDown;

    public MooClick btnLeft;
    public MooClick btnRight;

    public UISwitchable leftRightSwitcher;

    public MooClick btnThrottle;
    public MooClick btnBrake;



    public GameObject carButtonHolder;

    public MooButton btnRestart;
    public MooButton btnOptions;
    public MooClick btnSiren_on;
    public MooClick btnSiren_off;
    public GameObject btn_Chat;

    public MooClick camButton;
    public MooSubText camText;

    // joystick
    public MooJoystick shakeStick;
    public UIJoystick joystick;
    public UIJoystick throttleStick;

    public MooClick btnOtherBrake;
    public GameObject btnOtherOver;
    public MooClick btnRotRight;
    public MooClick btnRotLeft;

    public MooClick btnRotRight2;
    public MooClick btnRotLeft2;


    public MooClick switch_gear_rev;
    public MooClick switch_gear_forward;

    public MooClick switch_tilt_on;
    public MooClick switch_tilt_off;

    public MooClick switch_plane_on;
    public MooClick switch_plane_off;

    public GameObject readyingMessage;
    public GameObject advertObject;
    public GameObject advertCloseObject;

    public MooClick btn_fire;

    public MooSubText txt_top_middle;
    public MooSubText txt_top_left;
    public MooSubText txt_top_right;

    public GameObject controlDialogue;

    //general
    public static int frameCount = 0;
}
