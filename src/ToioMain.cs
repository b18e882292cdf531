/*
 * Wraps a single toio cube connection and the simulator scene for the block program. Connection
 * starts with connectToioStart, whose async helper scans and connects while the status field sits
 * at connecting; each later getToioConnectStatus call polls the cube to move the status to
 * connected (and then registers the move callback), to timeout after 30 seconds, or to
 * disconnected, and refreshes the status display. Block commands drive the cube through
 * moveToioMotor, moveToioMattTo, makeToioSound and lightToio. moveToioMattTo clears a completion
 * flag that TargetMoveCallback or the ID-missed recovery coroutine sets, and callers poll it with
 * checkMoveToioMattToEnd. Positions and angles are read through CLToioPosAngle and mapped onto the
 * selected mat by ToioMattList.
 */
using System;
using System.Drawing;
using System.Collections;
using UnityEngine;
using UnityEngine.Android;
using WebGLSupport;
using toio;
using toio.Simulator;
using ObdeMex;
using Color = UnityEngine.Color;

namespace ProgrammingBlock
{
    /// <summary>
    /// toioの情報、および操作は、ここで一元管理する
    /// </summary>
    public class ToioMain
    {
        /// <summary>
        /// Owner passed to the constructor; used for the run panel's display and status widgets and
        /// as the coroutine host for the ID-missed recovery.
        /// </summary>
        CanvMain main;

        // cubeは接続されていなければ、nullが返ってくる仕様になっている
        toio.Cube cube;

        /// <summary>
        /// Built in the constructor with this instance; supplies the selected mat for clamping move
        /// targets, for the simulator mat bounds and for coordinate conversion.
        /// </summary>
        public ToioMattList toioMattList;

        CLToioPosAngle toioPosAngle;

        // toio.SimulatorのGameObject
        // デバッグEditorでのみ使用、webGL含めて他では使用しない
        GameObject goMainCamera = null, goEventSystem = null, goCube = null, goStage = null, goToioCamera = null;
        /// <summary>
        /// Mat component under the stage; looked up again whenever the stage is replaced, since
        /// setToioSimulatorMatt writes its type and bounds.
        /// </summary>
        Mat mat = null;

        // toio接続処理開始時刻：　エラーなどのTimeoutチェック用
        float timeToioConnectStarted;

        // toioへの接続状態
        ENToioConnectStatus toioConnectStatus = ENToioConnectStatus.none;

        // マット移動時のタイムアウト [秒]
        public const int CMoveToioMatt_Timeout = 10;

        // マット移動完了フラグ
        bool flgToioMattMoved;

        int statusToioMattMoved;

        // toioキャラ
        enum ENToioCharaType
        {
            light,          // ライト
            readsensor,     // 近接・地磁気センサ
            button,         // トイオボタン
            motor,          // モータ制御
            sound,          // 音
            motionsensor,   // モーション検知センサ
            setting,        // 設定（このキャラクタはクラスは存在しない、メインのtoioクラスで直接作っちゃう）
        }

        /// <summary>
        /// 座標・角度取得クラス
        /// </summary>
        public class CLToioPosAngle
        {
            /// <summary>
            /// Back-reference through which every call reads cube, the connection status and the
            /// mat list; nothing is cached, so each read reflects the cube's current values.
            /// </summary>
            ToioMain toioMain;

            public CLToioPosAngle(ToioMain toioMain)
            {
                this.toioMain = toioMain;
            }

            /// <summary>
            /// マット上にいるかを判定
            /// </summary>
            public bool isOnMatt()
            {
                // True only when the cube is connected and grounded; the connection check also
                // refreshes the status display as a side effect.
                return checkCubeMattStatus();
            }

            /// <summary>
            /// 現在の座標を取得（実座標スケール）
            /// </summary>
            /// <returns></returns>
            public Point getPosReal()
            {
                // Copies the cube's raw x and y; these are the same mat coordinates that ToioMatt
                // bounds and moveToioMattTo targets use.
                return new Point { X = toioMain.cube.x, Y = toioMain.cube.y };
            }

            /// <summary>
            /// 指定の座標は選択中のマットの範囲内かどうかを判定（実座標スケールが前提）
            /// </summary>
            /// <param name="pos"></param>
            /// <returns></returns>
            public bool isPosRealInside( Point pos )
            {
                // Tests against the selected mat's inclusive bounds; for the mat spanning 98..402
                // by 142..358, the point (402, 358) counts as inside.
                return toioMain.toioMattList.getCurMatt().isPointInside(pos);
            }


            /// <summary>
            /// 現在の座標を取得（仮想座標スケール）
            /// </summary>
            /// <returns></returns>
            public Point getPosVirtual()
            {
                Point posReal = getPosReal();
                // Re-centres on the selected mat with Y flipped;
                // ToioMatt.convMattCoordRealToVirtual traces an example.
                return toioMain.toioMattList.convMattCoordRealToVirtual(posReal);
            }

            /// <summary>
            /// 現在の角度を取得（実座標スケール）
            /// </summary>
            /// <returns></returns>
            public int getAngleReal()
            {
                return toioMain.cube.angle;
            }

            /// <summary>
            /// 現在の角度を取得（仮想座標スケール）
            /// </summary>
            /// <returns></returns>
            public int getAngleVirtual()
            {
                int angleReal = getAngleReal();
                // Shifts the raw heading by 90 degrees, so a raw 300 becomes 30.
                return ToioMattList.convMattAngleRealToVirtual(angleReal);
            }


            /// <summary>
            /// The status check must come first: getToioConnectStatus downgrades a connection with
            /// a null cube to disconnected, so reaching the isGrounded read means cube is non-null.
            /// </summary>
            bool checkCubeMattStatus()
            {
                // 接続されていなければ実行不可
                if (toioMain.getToioConnectStatus() != ENToioConnectStatus.connected)
                {
                    return false;
                }

                // マット上にいなければ実行不可
                if (!toioMain.cube.isGrounded)
                {
                        return false;
                }

                return true;
            }
        }



        /// <summary>
        ///  コンストラクタ：　クラス作るくらいなら、メインのほうで使用すればよいかもしれない
        /// </summary>
        public ToioMain( CanvMain main)
        {
            this.main = main;

            toioPosAngle = new CLToioPosAngle(this);

            // The mat list is built from resource strings once here and lives as long as this
            // object; CLToioPosAngle reaches it through the public field.
            toioMattList = new ToioMattList(this);

            // シミュレータ：GameObjectを取得しておく（webGLではGameObjectを取ってこれない仕様）
            // デバッグ（Editor）での使用時以外は使用しないのでここで良い。
            goMainCamera = GameObject.Find("PBMainCamera");
            // Simulator objects are found by name once; the stage's camera and Mat are searched
            // beneath Stage, and setToioSimulator repeats those two lookups after it replaces the
            // stage.
            goEventSystem = GameObject.Find("PBEventSystem");
            goCube = GameObject.Find("Cube");
            goStage = GameObject.Find("Stage");
            goToioCamera = goStage.transform.Find("Main Camera").gameObject;
            mat = CommonUnity.getCompDecendant<Mat>(goStage, "Mat");
        }

        /// <summary>
        /// 画面表示時の処理：　Updateの中で毎回呼ばれるので、あまり重い処理はしない
        /// </summary>
        public void setToioDisp()
        {
            // シミュレータの表示・非表示状態
            setToioSimulator();

            // シミュレータ描画のサイズ変更
            resizeToioDisp();



            // シミュレータの大きさが変わったので、実行領域の上限の表示を変えさせる
            main.panelRun.eventResize();

        }

        /// <summary>
        /// シミュレータ描画のサイズ変更
        /// </summary>
        public void resizeToioDisp()
        {
            // Only forwards to resizeToioSimulator, which does nothing unless checkShowSimulator
            // returns true.
            resizeToioSimulator();
        }




        /// <summary>
        /// ブロック実行開始時
        /// </summary>
        public void initToRun()
        {

        }


        /// <summary>
        /// 衝突フラグ取得
        /// </summary>
        /// <returns></returns>
        public bool getMotionCollisionStatus()
        {
            // toioからセンサデータを受信
            bool flgCollision = cube.isCollisionDetected;
            // The collision flag is read before the sensor request is sent, so the value returned
            // is the one held before this call; the reply to this request can only show up on a
            // later call.
            cube.RequestSensor(Cube.ORDER_TYPE.Strong);

            return flgCollision;
        }

        /// <summary>
        /// 位置角度取得オブジェクトを返す
        /// </summary>
        /// <returns></returns>
        public CLToioPosAngle getToioPosAngle()
        {
            return toioPosAngle;
        }

        /// <summary>
        /// ブロック実行終了時
        /// </summary>
        public IEnumerator finishToRun()
        {
            // Runs as a coroutine: a 0.1 s pause, a motor stop with both speeds 0, another 0.1 s,
            // then black, which lightToio turns into an LED-off command.
            yield return new WaitForSeconds(0.1f);

            // toioのライトやモーターを停止する
            main.toioMain.moveToioMotor(0, 0, 0);

            yield return new WaitForSeconds(0.1f);

            main.toioMain.lightToio(Color.black);
        }

        public void updateByCanvMain()
        {

        }

        #region toioシミュレータ

        /// <summary>
        /// シミュレータの表示設定
        /// </summary>
        void setToioSimulator()
        {
            // Three display states: shown (stage copied, simulator mode on), enabled but hidden
            // (cube and stage active, simulator mode off), or unavailable (the app's event system
            // and main-camera AudioListener re-enabled, cube and stage deactivated). The first two
            // both disable the app's event system and that AudioListener.
            if (checkShowSimulator())
            {
                // シミュレータ表示中、かつ使用可能な時
                CommonUnity.setGOActive(goEventSystem, false);
                goMainCamera.GetComponent<AudioListener>().enabled = false;
                main.panelRun.pnlRegAreaMain.setSimulatorMode(true);

                // stageのGameObjectをコピー（非表示にしたGameObjectは、通常では表示できないため）
                // Editorデバッグ時のみ使用なので、ここで対応
                GameObject goOldStage = goStage;
                // The copy is made before the old stage is destroyed, and the camera and Mat
                // fields are then looked up again from the copy because they pointed into the
                // destroyed object.
                GameObject goNewStage = UnityEngine.Object.Instantiate(goStage);
                UnityEngine.Object.Destroy(goOldStage);
                goStage = goNewStage;
                goStage.name = "Stage";     // 新しいオブジェクトは(Copy)がついているので、Stageにしておく                
                goToioCamera = goStage.transform.Find("Main Camera").gameObject;
                mat = CommonUnity.getCompDecendant<Mat>(goStage, "Mat");

                // マット画像を切替
                setToioSimulatorMatt();

                CommonUnity.setGOActive(goCube, true);
                CommonUnity.setGOActive(goStage, true);
                return;
            }

            if (checkEnableSimulator())
            {
                // シミュレータ表示中、使用可能だが、表示OFFの時
                CommonUnity.setGOActive(goEventSystem, false);
                goMainCamera.GetComponent<AudioListener>().enabled = false;
                main.panelRun.pnlRegAreaMain.setSimulatorMode(false);

                CommonUnity.setGOActive(goCube, true);
                CommonUnity.setGOActive(goStage, true);
                return;
            }
            else
            {
                // シミュレータ非表示
                CommonUnity.setGOActive(goEventSystem, true);
                goMainCamera.GetComponent<AudioListener>().enabled = true;
                main.panelRun.pnlRegAreaMain.setSimulatorMode(false);

                CommonUnity.setGOActive(goCube, false);
                CommonUnity.setGOActive(goStage, false);
            }
        }

        // シミュレータの大きさ変更（このメソッドは、シミュレータが有効時のみ動く）
        void resizeToioSimulator()
        {
            // Returns before touching goToioCamera unless the simulator is shown.
            if (!checkShowSimulator())
                return;

            // World corners come back as bottom-left, top-left, top-right, bottom-right, so
            // [3]-[0] gives width and [1]-[0] gives height; the inner array is read with the same
            // indexes.
            Vector3[] outerCorners = new Vector3[4];
            Vector3[] innerCorners = new Vector3[4];

            // 外側の座標（回転済み）の4点を取得
            main.GetComponent<RectTransform>().GetWorldCorners(outerCorners);
            main.panelRun.pnlRegAreaMain.getSimulatorWorldCorners(innerCorners);

            // anker中心の外側の枠の大きさを取得
            Vector2 sizeOut = new Vector2(outerCorners[3].x - outerCorners[0].x, outerCorners[1].y - outerCorners[0].y);
            Vector2 sizeIn = new Vector2(innerCorners[3].x - innerCorners[0].x, innerCorners[1].y - innerCorners[0].y);

            // カメラのRect XYWHが0～1で左下が原点で、実数で指定する。
            float nRectX = (innerCorners[0].x - outerCorners[0].x) / (sizeOut.x);
            float nRectY = (innerCorners[0].y - outerCorners[0].y) / (sizeOut.y);
            float nRectW = (sizeIn.x) / (sizeOut.x);
            float nRectH = (sizeIn.y) / (sizeOut.y);
            goToioCamera.GetComponent<Camera>().rect = new Rect(nRectX, nRectY, nRectW, nRectH);

        }

        bool checkShowSimulator()
        {
            // シミュレータは表示しない
            return false;
        }


        /// <summary>
        /// シミュレータ使用可能かどうかを返す
        /// </summary>
        /// <returns></returns>
        bool checkEnableSimulator()
        {
            // Windows（Editor・Player）、かつtoio使用可能時のみ
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer )
            {
                // Both conditions are required: a Windows editor or player, and the toio-blocks
                // setting on; any other platform, WebGL included, gets false.
                if (Settings.flgUseToioBlocks)
                {
                    return true;
                }
            }

            return false;

        }

        void setToioSimulatorMatt()
        {
            // Maps the selected mat ID to a simulator mat type; CToioMattID_NotSet and
            // CToioMattID_Collection_Dohyo both select toio_collection_front.
            switch (Settings.curToioMattID)
            {
                case ToioMatt.CToioMattID_NotSet:
                    mat.matType = Mat.MatType.toio_collection_front;
                    break;

                case ToioMatt.CToioMattID_Tantai:
                    mat.matType = Mat.MatType.simple_playmat;
                    break;

                case ToioMatt.CToioMattID_Collection_Dohyo:
                    mat.matType = Mat.MatType.toio_collection_front;
                    break;

                case ToioMatt.CToioMattID_Collection_Tile:
                    mat.matType = Mat.MatType.toio_collection_back;
                    break;

                // Picotonsの時は、マット範囲を指定する必要がある
                case ToioMatt.CToioMattID_Picotons_EnsoF:
                case ToioMatt.CToioMattID_Picotons_EnsoB:
                case ToioMatt.CToioMattID_Picotons_Sousa:
                case ToioMatt.CToioMattID_Picotons_Autoplay:
                case ToioMatt.CToioMattID_Gezenroid:
                    // Custom mats copy their bounds from the list entry, with top going to yMin
                    // and bottom to yMax; CToioMattID_Gezenroid, for example, sets xMin 1050, xMax
                    // 1460, yMin 45, yMax 455.
                    mat.matType = Mat.MatType.Custom;
                    ToioMatt matt = main.toioMain.toioMattList.getMattByID( Settings.curToioMattID );
                    mat.xMin = matt.left;
                    mat.xMax = matt.right;
                    mat.yMin = matt.top;
                    mat.yMax = matt.bottom;
                    break;

                default:
                    // An ID with no case leaves mat.matType unchanged and reports an internal
                    // error.
                    CommonBlk.debugInternalErr("Something is wrong");
                    break;
            }
        }








        /// <summary>
        /// toioシミュレータをリセットする
        /// </summary>
        public void resetToioSimulator()
        {
            // Returns when no simulator cube was found; otherwise the cube goes back to the world
            // origin with no rotation.
            if (goCube == null)
                return;

            goCube.transform.position = new Vector3(0, 0);
            goCube.transform.rotation = Quaternion.Euler(0, 0, 0);
        }


        /// <summary>
        /// toio接続開始
        /// </summary>
        public void connectToioStart()
        {
            // 接続処理しているかどうかを確認（Connecting時は再度起動しない）
            ENToioConnectStatus cs = getToioConnectStatus();
            // Connected and connecting both return, so repeated requests while a scan is pending
            // start no second scan. Because the status is refreshed first, an attempt stuck past
            // 30 seconds has become timeout and can be retried, as can none and disconnected.
            if (cs == ENToioConnectStatus.connected || cs == ENToioConnectStatus.connecting)
            {
                return;
            }

            connectToioSub();
        }

        /// <summary>
        /// toio接続状態を返す
        /// </summary>
        /// <returns></returns>
        public ENToioConnectStatus getToioConnectStatus()
        {
            // 状態をチェック
            setToioConnectStatus();

            // Every read re-evaluates the status first, so callers polling this method are what
            // move connecting to connected or timeout, and connected to disconnected.
            return toioConnectStatus;
        }

        /// <summary>
        /// toio接続状態を設定
        /// </summary>
        void setToioConnectStatus(bool flgSetConnecting = false)
        {
            // Passing true forces connecting without looking at the cube; connectToioSub is the
            // only caller that does so, at the start of an attempt.
            if( flgSetConnecting == true)
            {
                toioConnectStatus = ENToioConnectStatus.connecting;

            } else
            {
                // Only connecting and connected are re-checked; none, timeout and disconnected
                // stay until a new attempt or cancelToioConnect changes them. The status display
                // is refreshed after either path.
                switch (toioConnectStatus)
                {
                    // 接続中を確定させる処理
                    case ENToioConnectStatus.connecting:
                        if (cube != null)
                        {
                            // cubeが取得できたら接続完了
                            toioConnectStatus = ENToioConnectStatus.connected;
                            // The status is set to connected before this call because
                            // setToioConfig re-reads it through getToioConnectStatus and returns
                            // early unless it is connected.
                            setToioConfig();
                        }
                        else if (Time.realtimeSinceStartup - timeToioConnectStarted > 30)
                        {
                            // 30秒経てばタイムアウト
                            toioConnectStatus = ENToioConnectStatus.timeout;
                        }
                        break;

                    // 接続後、切断か常態かを確認する処理
                    case ENToioConnectStatus.connected:
                        if (cube == null || cube.isConnected == false)
                        {
                            // cubeが切断なったので切断状態へ
                            toioConnectStatus = ENToioConnectStatus.disconnected;
                        }
                        break;
                }
            }

            // 接続状態の表示を更新
            main.panelRun.pnlToioAreaMain.showToioStatus(toioConnectStatus);          
        }

        /// <summary>
        /// toio接続を中断または切断する
        /// </summary>
        public void cancelToioConnect()
        {
            // Connecting中 かつ　接続中のCubeがあれば処理する
            if ((toioConnectStatus == ENToioConnectStatus.connecting || toioConnectStatus == ENToioConnectStatus.connected) && cube != null)
            {
                // いわゆる切断処理を実施（Dispose相当）
                var disconnecter = new CubeConnecter(ConnectType.Auto);
                // Disconnects through a fresh CubeConnecter and clears cube. A cancel during a
                // scan finds cube still null, so only the reset to none takes effect, and
                // connectToioSub drops its late result when it sees that status.
                disconnecter.Disconnect(cube);
                cube = null;
            }

            toioConnectStatus = ENToioConnectStatus.none;
        }

        async void connectToioSub()
        {
            //toio接続させる時の挙動
            //toio.HelperManager.ConnectCubeでは接続時のオプションが指定できないので、
            //直接toio.SDKの接続処理を呼ぶ

            // 切断処理を実施（Dispose相当）
            if( cube != null)
            {
                // Any previous cube is released before a new attempt, so an old cube is not kept
                // alongside the new one.
                var disconnecter = new CubeConnecter(ConnectType.Auto);
                disconnecter.Disconnect(cube);
                cube = null;
            }

            cube = null;
            // Status goes to connecting and the start time is stamped before the first await, so
            // the 30-second timeout counts from here and the checks after each await can see a
            // cancel or timeout.
            setToioConnectStatus(true);

            timeToioConnectStarted = Time.realtimeSinceStartup;

            // ダイアログ表示
            if (CommonUnity.isPlatformWebGL())
            {
                // On WebGL a separate connecting message string is shown.
                DlgToioConnect.dlgShow(CommonSub.getResourceString("Str_Toio_Connecting_WebGL"), null);

            } else
            {
                DlgToioConnect.dlgShow(CommonSub.getResourceString("Str_Toio_Connecting"), null);
            }            

            // Scans for the nearest cube; after the await, any status other than connecting
            // (cancelled or timed out) ends the attempt without connecting.
            var scanner = new NearestScanner(ConnectType.Auto);

            var peripheral = await scanner.Scan();
            if( toioConnectStatus != ENToioConnectStatus.connecting)
            {
                return;
            }

            var connecter = new CubeConnecter(ConnectType.Auto);
            var connected = await connecter.Connect(peripheral);
            // A cancel or timeout during the connect step releases the late cube instead of keeping it.
            if (toioConnectStatus != ENToioConnectStatus.connecting)
            {
                if (connected != null)
                    connecter.Disconnect(connected);
                return;
            }
            // cube is assigned only here, and setToioConnectStatus waits for it to become non-null
            // to declare the connection complete.
            cube = connected;
        }

        /// <summary>
        /// toioの設定を行う（toioへの接続が確認できてから呼ぶこと）
        /// </summary>
        void setToioConfig()
        {
            // 接続できていない時は実行しない
            if (getToioConnectStatus() != ENToioConnectStatus.connected)
                return;

            // MoveToTargetのコールバック設定（サンプルソースそのまま）
            cube.targetMoveCallback.ClearListener();
            // Listeners are cleared first, so configuring again after a reconnect leaves one
            // handler; it forwards every move response to TargetMoveCallback.
            cube.targetMoveCallback.AddListener("ProgrammingBlock_Motor", (cube, configID, response) => {
                TargetMoveCallback(cube, configID, response);
            });

            // 角度情報を取得
            cube.ConfigSensorIDNotification(5);
        }

        /// <summary>
        /// 権限を有効にする（※ブロック毎に必要かもしれないので、ここに置いておく）
        /// </summary>
        public void checkAuthorizationStatus()
        {
            // Android版では権限の確認をする
            if (CommonUnity.isPlatformAndroid())
            {
                // On Android, an already granted fine-location permission returns at once;
                // otherwise the T1007 message is shown and the permission is requested from its
                // callback, so the request follows the explanation. Other platforms do nothing
                // here.
                if (Permission.HasUserAuthorizedPermission(Permission.FineLocation))
                {
                    // 有効なので何もしない
                    return;

                }
                else
                {
                    // 有効化していなかったら、その旨説明して、リクエスト
                    CommonBlk.subMessage("T1007_NeedLocationAuthorize", info =>
                    {
                        requestAuthorization();
                    });

                    return;
                }
            }

            // iOS版では権限の確認なしですぐにスキャン可能
            if (CommonUnity.isPlatformIPhone())
            {

            }

        }

        /// <summary>
        /// HasUserAuthorizedPermissionがfalseの場合、ユーザに権限を要求する
        /// </summary>
        void requestAuthorization()
        {
            Permission.RequestUserPermission(Permission.FineLocation);
        }



        /// <summary>
        /// toioボタンの取得
        /// </summary>
        /// <returns></returns>
        public ENToioButtonStatus getToioButton()
        {
            // Reports only down or up, never ENToioButtonStatus.error.
            if (cube.isPressed)
            {
                return ENToioButtonStatus.down;
            }
            else
            {
                return ENToioButtonStatus.up;
            }
        }

        /// <summary>
        /// 設定の初期化（未使用）
        /// </summary>
        public void initToioSetting()
        {

        }

        /// <summary>
        /// toioのモータを動かす
        /// </summary>
        /// <param name="speedLeft"></param>
        /// <param name="speedRight"></param>
        /// <param name="durationMs"></param>
        public void moveToioMotor( long speedLeft, long speedRight, int durationMs = 0 )
        {
            // Both speeds go through CommonSub.limitValue with bounds -255 and 255; a durationMs
            // of 0 is passed to Move unchanged, as the stop and nudge calls in this class do.
            int nSpeedLeft = CommonSub.limitValue(speedLeft, -255, 255);
            int nSpeedRight = CommonSub.limitValue(speedRight, -255, 255);

            // toioに送信済みかどうかの判定には、引数で渡したCube.ORDER_TYPE.Strongを使用する
            cube.Move(nSpeedLeft, nSpeedRight, durationMs, Cube.ORDER_TYPE.Strong);
        }

        /// <summary>
        /// toioのモータを動かす（marの位置を指定して動かす）
        /// </summary>
        /// <param name="posX"></param>
        /// <param name="posY"></param>
        /// <param name="angle"></param>
        /// <param name="angleType"></param>
        /// <param name="rotateType"></param>
        public bool moveToioMattTo(long posX, long posY, long angle, ENToioMattMoveAngleType angleType, ENToioMattMoveRotateType rotateType)
        {
            // Safe mode keeps targets 30 units inside the selected mat's edges, so the mat
            // spanning 45..455 gives bounds 75 and 425 on each axis; otherwise targets are bounded
            // only by 0 and 10000.
            if (Settings.flgToioMattSafe)
            {
                // マット範囲を超えないように調整。マットの範囲がCube１個分くらい大きくてぶつからないので、
                // 少し絞る
                // マットサイズを正方形に補正した時、横幅をそのまま使ってしまうとぶつかるので、
                // 横幅を使ってよいことを明確に示すこと
                Rectangle matt = toioMattList.getCurMatt().getMattRealCoord();
                posX = CommonSub.limitValue(posX, matt.Left + 30, matt.Right - 30);
                posY = CommonSub.limitValue(posY, matt.Top + 30, matt.Bottom - 30);

            } else
            {
                // マットの範囲外に行くと移動できないので、イメージ度いマットの大きさに
                // 適当な大きさのイメージで設定する
                posX = CommonSub.limitValue(posX, 0, 10000);
                posY = CommonSub.limitValue(posY, 0, 10000);

            }

            // limitAngle wraps by whole turns: with 0..360, 450 becomes 90 and -30 becomes 330;
            // with -360..360 for relative moves, -400 becomes -40, and the sign survives to choose
            // the turn direction below.
            if (angleType == ENToioMattMoveAngleType.relative)
            {
                // maxは最初の1回転で打ち切るので、-360～360の範囲で有計算
                angle = limitAngle(angle, -360, 360);
            }
            else
            {
                // maxは最初の1回転で打ち切るので、0～360の範囲で有計算
                angle = limitAngle(angle, 0, 360);
            }


            // 移動量により、移動速度を決める（近いと遅く移動する）
            int speed = getAdjustedToioSpeed(posX, posY);
            // Original is the fallback when no case matches, and the same option maps to it
            // explicitly.
            Cube.TargetRotationType toioAngleType = Cube.TargetRotationType.Original;
            switch (angleType)
            {
                // 指定角度＋現在方向指定時のTargetRotationTypeは、指定角度の対数で決まるようだ…
                case ENToioMattMoveAngleType.relative:
                    // Relative angles choose direction by sign: 90 gives RelativeClockwise, -90
                    // gives RelativeCounterClockwise, and 0 counts as clockwise.
                    if (angle >= 0)
                    {
                        toioAngleType = Cube.TargetRotationType.RelativeClockwise;
                    }
                    else
                    {
                        toioAngleType = Cube.TargetRotationType.RelativeCounterClockwise;
                    }
                    break;
                case ENToioMattMoveAngleType.absolute:
                    toioAngleType = Cube.TargetRotationType.AbsoluteLeastAngle;
                    break;
                case ENToioMattMoveAngleType.none:
                    toioAngleType = Cube.TargetRotationType.NotRotate;
                    break;
                case ENToioMattMoveAngleType.same:
                    toioAngleType = Cube.TargetRotationType.Original;
                    break;
            }

            Cube.TargetMoveType toioMovetType = Cube.TargetMoveType.RoundBeforeMove;
            switch( rotateType)
            {
                case ENToioMattMoveRotateType.rotatingMove:
                    toioMovetType = Cube.TargetMoveType.RotatingMove;
                    break;

                case ENToioMattMoveRotateType.roundBeforeMove:
                    toioMovetType = Cube.TargetMoveType.RoundBeforeMove;
                    break;
            }

            // Cleared just before sending, so checkMoveToioMattToEnd returns false until
            // TargetMoveCallback reports Normal or the ID-missed recovery finishes; any other
            // response leaves it false.
            flgToioMattMoved = false;


            // toioに送信した時って戻り値返してくれないと知るすべないんじゃない？
            // toio.Cube.TargetMoveはすぐに処理を戻して、TargetMoveCallbackは終了までよばない
            cube.TargetMove(
                (int)posX, (int)posY, (int)angle,      // 位置角度：4096tile/2mの解像度、角度=degree
                0 /*configID：未使用*/,
                CMoveToioMatt_Timeout,                 // 自律移動制御のタイムアウト [秒]　特定のcubeのみ。効かないようだ・・・
                toioMovetType,                      // 移動方法
                speed, // 移動速度：0-255
                Cube.TargetSpeedType.VariableSpeed,     //　移動している時の速度の指定
                toioAngleType,                      // 角度の指定方法：
                Cube.ORDER_TYPE.Strong);

            // Returns true on every path once the command is sent; completion is known only
            // through the flag.
            return true;
        }

        // 移動完了時に、自動的に起動するコールバック
        void TargetMoveCallback(toio.Cube cube, int configID, toio.Cube.TargetMoveRespondType response)
        {
            switch (response)
            {
                case Cube.TargetMoveRespondType.Normal:
                    flgToioMattMoved = true;
                    break;
                // The recovery runs on the run controller's coroutine host, so this callback
                // returns at once.
                case Cube.TargetMoveRespondType.ToioIDmissed:
                    // IDmissedとなってしまうと、その位置情報を取得できない。
                    // 解消方法： ちょっと動かす
                    // The recovery sets the completed flag when its nudges are done.
                    main.runMain.StartCoroutine(tryRecoveryToioMattIDMissed());
                    break;
                default:
                    break;
            }
        }

        // 移動完了したかどうかを取得
        public bool checkMoveToioMattToEnd()
        {
            return flgToioMattMoved;
        }


        /// <summary>
        /// toioのモータを動かす（マットの角度を指定して動かす）⇒未使用
        /// </summary>
        /// <param name="angle"></param>
        /// <param name="angleType"></param>
        /// <param name="flgWait">（ダミー）toio動作を待つかどうか</param>
        public bool moveToioMattAngle(long angle, ENToioMattMoveAngleType angleType, bool flgWait = false)
        {
            // Reuses the current real position as the target, so only the heading changes, always
            // with rotatingMove.
            Point pos = toioPosAngle.getPosReal();

            return moveToioMattTo(pos.X, pos.Y, angle, angleType, ENToioMattMoveRotateType.rotatingMove);
        }

        /// <summary>
        /// 座標に大きなスピードの変化を起こさせないための処理
        /// </summary>
        /// <param name="toX"></param>
        /// <param name="toY"></param>
        /// <returns></returns>
        int getAdjustedToioSpeed( long toX, long toY )
        {
            // Speed steps up with distance: under 60 gives 48, under 120 gives 64, under 240 gives
            // 80, under 480 gives 96, else 115, so a 100-unit move runs at 64. A distance of -1
            // for an unknown position falls back to 80.
            int nDist = getMoveDistance(toX, toY);

            if (nDist == -1)
                return 80;
            if (nDist < 60)
                return 48;
            else if (nDist < 120)
                return 64;
            else if (nDist < 240)
                return 80;
            else if (nDist < 480)
                return 96;
            else
                return 115;
        }


        /// <summary>
        /// 現在の座標と指定のポイントの距離を計算
        /// </summary>
        /// <param name="toX"></param>
        /// <param name="toY"></param>
        /// <returns></returns>
        int getMoveDistance( long toX, long toY )
        {
            Point posNow = toioPosAngle.getPosReal();
            // An X of -1 is treated as no position and reported as a distance of -1.
            if (posNow.X == -1)
                return -1;

            // Euclidean distance truncated to int; from (100, 100) to (160, 180) gives sqrt(3600 +
            // 6400) = 100.
            return (int)Math.Sqrt((posNow.X - toX) * (posNow.X - toX) + (posNow.Y - toY) * (posNow.Y - toY));
        }

        /// <summary>
        /// toio座標が見つからない場合に、即時にちょっと移動するだけで解消する
        /// </summary>
        IEnumerator tryRecoveryToioMattIDMissed()
        {
            // Nudges forward and back over about 200 ms as a coroutine, so the main thread is not
            // blocked.
            moveToioMotor(20, 20, 0);
            yield return new WaitForSeconds(0.05f);
            moveToioMotor(0, 0, 0);
            yield return new WaitForSeconds(0.05f);

            moveToioMotor(-20, -20, 0);
            yield return new WaitForSeconds(0.05f);
            moveToioMotor(0, 0, 0);
            yield return new WaitForSeconds(0.05f);
            // The flag is set last, so a caller polling checkMoveToioMattToEnd continues only
            // after both nudges and their stops.
            flgToioMattMoved = true;
        }


        /// <summary>
        /// toioに音を鳴らさせる
        /// </summary>
        /// <param name="note"></param>
        /// <param name="length"></param>
        /// <param name="volume"></param>
        public void makeToioSound(long note, long length, long volume)
        {
            // Values below 1000 are played as a MIDI note with a length; 1000 and above select a
            // preset effect counted from 1000, so 1003 plays preset 3 and length is ignored.
            if (note < 1000)
            {
                makeToioSoundMidi(note, length, volume);
            }
            else
            {
                makeToioSoundEffect(note - 1000, volume);
            }
        }

        public void makeToioSoundMidi(long note, long length, long volume)
        {
            // One note operation; volume and note are cast to byte, so values outside 0..255 keep
            // only their low 8 bits.
            toio.Cube.SoundOperation[] sos = new toio.Cube.SoundOperation[] {
                new toio.Cube.SoundOperation( (int)length, (byte)volume, (byte)note )
            };
            cube.PlaySound(1, sos, Cube.ORDER_TYPE.Strong);
        }

        public void makeToioSoundEffect(long effect, long volume)
        {
            cube.PlayPresetSound((int)effect, (int)volume, Cube.ORDER_TYPE.Strong);
        }


        /// <summary>
        /// toioを光らせるための処理
        /// </summary>
        /// <param name="color"></param>
        public void lightToio(Color color)
        {
            // 浮動小数点型→整数型(Byte)に変換（ちょっと複雑・・・）
            Color32 color32 = color;


            // The Color32 conversion scales each 0..1 channel to 0..255; pure black takes the
            // LED-off path, which is how finishToRun turns the light off.
            if (color32.r == 0 && color32.g == 0 && color32.b == 0)
            {
                cube.TurnLedOff(Cube.ORDER_TYPE.Strong);
            }
            else
            {
                cube.TurnLedOn(color32.r, color32.g, color32.b, 0, Cube.ORDER_TYPE.Strong);
            }


        }


        int limitAngle(long value, int min, int max)
        {
            // Wraps by whole turns before the final bound, so a range at least 360 wide already
            // holds the value after the loops; 800 in -360..360 becomes 80.
            while (value < min)
            {
                value += 360;
            }

            while (max < value)
            {
                value -= 360;
            }

            value = CommonSub.limitValue(value, min, max);

            return (int)value;
        }

        #endregion
    }

} // namespace ProgrammingBlock
