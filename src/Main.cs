/*
 * Runs one pool table scene. Start collects every Ball, sets up the opponent for the chosen game
 * type, and then either starts Rules at once or shows the lobby to find an online game. Update
 * checks every ball rigidbody each frame. Once a kick has produced motion and all balls have
 * stopped, Update calls NextMove, which reports pocketed balls, awards experience, runs the Rules
 * analysis, broadcasts the outcome and then switches turns or ends the game. The static
 * mt.IsKicked and mt.IsMotion flags link these steps, and the turn timer runs only while
 * mt.IsKicked is false.
 */
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using UnityEngine;

public class Main : MonoBehaviour {

    

    /// <summary>
    /// Set in Awake, before any Start runs, so other scripts can reach this scene's instance from
    /// their Start.
    /// </summary>
    public static Main instance;

    public Bitok bitok;

    /// <summary>
    /// Filled in Start from the same array as CBalls, so Balls[i] and CBalls[i] always refer to the
    /// same ball.
    /// </summary>
    public Rigidbody2D[] Balls;
    public List<Ball> CBalls;



    /// <summary>
    /// Recomputed from false every Update. It becomes true only if a ball that is not IsInStok
    /// moved above the 0.02 threshold this frame.
    /// </summary>
    public bool IsMoving;



    public Lotok SolidLotok;

    public Lotok StripLotok;

    public TextMesh debugText;


    public SpriteRenderer playerPhoto1;
    public SpriteRenderer playerPhoto2;

    public TextMesh playerName1;
    public TextMesh playerName2;

    public TextMesh playerLevel1;
    public TextMesh playerLevel2;

    public SpriteRenderer flag1;
    public SpriteRenderer flag2;


    
    

    /// <summary>
    /// Absolute Time.time at which the current turn runs out, set by SetTimeToTurn.
    /// </summary>
    public float timeToTurn;
    public Transform timePlayer1;
    public Transform timePlayer2;

    public SpriteRenderer timeSpPlayer1;
    public SpriteRenderer timeSpPlayer2;

    /// <summary>
    /// Counts calls to Revanch. The table is reset on the second call and the count goes back to 0.
    /// </summary>
    private int revans;

    public GameObject kickPanel;

    /// <summary>
    /// Sampled at 1 minus the remaining fraction, so the gradient's start shows a full timer and
    /// its end an expired one.
    /// </summary>
    public Gradient gradient;

    public AI ai;

    public Player pl;

    void Awake () {

        instance = this;
    }


    void Start () {


        // With both flags cleared no shot is pending, so Update runs the turn timer instead of
        // waiting for balls to stop.
        mt.IsKicked = false;
        mt.IsMotion = false;

        Players.SetNonePlayer();

        // Subscribed before any SetInfo call below, so the opponent's name, level and photo appear
        // whenever its info is set.
        Players.Player2.OnSetInfo += Player2SetInfo;

        playerName1.text = Players.Player1.Name;
        playerLevel1.text = Stats.level.ToString();

        // Every turn change then restarts the timer and swaps the cue sprite through OnSetPlayer.
        Players.OnSetPlayer += OnSetPlayer;

        ai.enabled = false;

        flag1.sprite = null;
        flag2.sprite = null;

        CBalls = new List<Ball>();

        // FindObjectsOfType returns every active Ball in the scene. The one that also carries a
        // Bitok component becomes bitok.
        Ball[] B = FindObjectsOfType<Ball>();
        Balls = new Rigidbody2D[B.Length];
        for (int i = 0; i < B.Length; i++) //Загоняем шарики в массив
        {
            Balls[i] = B[i].GetComponent<Rigidbody2D>();
            CBalls.Add(B[i]);
            if (B[i].GetComponent<Bitok>() != null) {
                bitok = B[i].GetComponent<Bitok>();
            }
        }



        // The ai and twoplayers modes start the rules immediately with Player1 to move. Every
        // other mode goes to the lobby and waits for a random online game.
        if (session.typeGame == session.eTypeGame.ai || session.typeGame == session.eTypeGame.twoplayers) {

            if (session.typeGame == session.eTypeGame.twoplayers) {
                Players.Player2.SetInfo("Player 2", 0, "001");
            }
            if (session.typeGame == session.eTypeGame.ai) {
                // In ai mode the opponent gets a 30-second turn.
                Players.Player2.SetNewTime(30);
                Players.Player2.SetInfo("Trener", 0, "001");
                ai.enabled = true;
            }

            Players.SetPlayer1();
            Rules.instance.StartGame();
        }
        else if(session.typeGame == session.eTypeGame.liga) {

            // When numLiga is -3, a league game is played locally against the AI. The guest name
            // gets a number from Random.Range between 1000 and 9999, because the integer upper
            // bound is exclusive.
            if (Ligas.numLiga == -3) {

                Players.Player2.SetNewTime(30);
                Players.Player2.SetInfo("Guest$" + UnityEngine.Random.Range(1000,10000), 0, "001");
                // From here on it is a game against the computer, as the lobby's fallback to BOT.
                session.typeGame = session.eTypeGame.ai;
                ai.enabled = true;
                Players.SetPlayer1();
                Rules.instance.StartGame();

            }
            else {

                Lobby.instance.Show();
                session.Instance.FindRandomGame();

            }

        }
        else {

            Lobby.instance.Show();
            session.Instance.FindRandomGame();

        }

        flag1.sprite = MainMenuPlayerInfo.GetFlag(Players.Player1.Flag);

        // Removing the handler before adding it keeps at most one copy on the static event.
        PhotoCache.OnLoadPhoto -= SetPhoto;
        PhotoCache.OnLoadPhoto += SetPhoto;

        // If the photo is cached, OnLoadPhoto fires at once. Otherwise Fox.GetUserPhoto is asked
        // for it, and SetPhoto runs whenever PhotoCache later raises the event.
        PhotoCache.GetPhoto(Players.Player1.UrlPhoto);



    }

    /// <summary>
    /// Receives every photo PhotoCache announces, so it matches by login and ignores the rest. If
    /// both players share a login, one photo fills both slots.
    /// </summary>
    private void SetPhoto(PhotoCache.Photo photo) {

        if (photo != null && photo.photo != null) {
            if (photo.login == Players.Player1.Login) {
                playerPhoto1.sprite = photo.photo;
            }
            if (photo.login == Players.Player2.Login) {
                playerPhoto2.sprite = photo.photo;
            }
        }

    }

    /// <summary>
    /// The handlers sit on static events that outlive this object. They must be removed here, or
    /// those events would keep calling into a destroyed component.
    /// </summary>
    void OnDestroy() {

        Players.Player2.OnSetInfo -= Player2SetInfo;
        Players.OnSetPlayer -= OnSetPlayer;

        PhotoCache.OnLoadPhoto -= SetPhoto;

    }

    /// <summary>
    /// Both bars are set to zero width. Update then grows only the current player's bar.
    /// </summary>
    void SetTimeToTurn() {

        timePlayer1.localScale = new Vector3(0, timePlayer1.localScale.y, timePlayer1.localScale.z);
        timePlayer2.localScale = new Vector3(0, timePlayer2.localScale.y, timePlayer2.localScale.z);

        // Example: at Time.time 100 with TimeToTurn 30, the turn expires at 130.
        timeToTurn = Time.time + Players.CurrentPlayer.TimeToTurn;

    }

    private void Player2SetInfo() {

        playerName2.text = Players.Player2.Name;
        playerLevel2.text = Players.Player2.Level.ToString();

        PhotoCache.GetPhoto(Players.Player2.UrlPhoto);

    }

    /// <summary>
    /// Raised on every turn change, including the switch made in NextMove.
    /// </summary>
    private void OnSetPlayer(Player player) {

        SetTimeToTurn();

        print("Играет: " + player.Name);

        CueManager.Instance.SetCueSprite(player);

    }

    /// <summary>
    /// Resets rules, balls and both Lotok trays only on the second call. The first call just
    /// counts.
    /// </summary>
    public void Revanch() {

        revans++;
        if (revans >= 2) {
            EndLevel.instance.Hide();
            Rules.instance.RestartGame();

            foreach (Ball bl in CBalls) {

                bl.ResetAll();

            }

            SolidLotok.ResetState();
            StripLotok.ResetState();

            // The first turn's clock starts anew.
            SetTimeToTurn();

            revans = 0;
        }

    }





    void Update() {



        IsMoving = false;
        foreach (Rigidbody2D cball in Balls) //Смотрим движение шаров
        {
            float vx = cball.velocity.x;
            float vy = cball.velocity.y;
            float rot = cball.angularVelocity;


            // Spin and linear speed are snapped to zero separately. For example, a ball drifting
            // at vx 0.01 and vy 0.015 stops moving across the table even while its spin is still
            // above the threshold.
            if (Math.Abs(rot) < 0.02f)
                cball.angularVelocity = 0;

            if (Math.Abs(vx) < 0.02f && Math.Abs(vy) < 0.02f)
                cball.velocity = Vector2.zero;

            Ball ball = cball.GetComponent<Ball>();

            // A ball that dropped into a pocket has moved, even if it did so before any frame
            // saw it roll; it never keeps the turn open.
            if (ball.IsOnLuza) {
                mt.IsMotion = true;
            }

            


            // Uses the values read before snapping. A ball in a pocket never marks motion, so it
            // cannot keep the turn open.
            if (Math.Abs(vx) > 0.02f || Math.Abs(vy) > 0.02f || Math.Abs(rot) > 0.02f)
            {
                if (!ball.IsInStok) {
                    IsMoving = true; //Игра попадает в состояния автомат, а не наблюдателя
                    mt.IsMotion = true;
                }
            }

        }

        // The turn is resolved once: after a kick, after motion has been seen, and on the first
        // frame when nothing moves. Clearing mt.IsMotion stops it from repeating, and requiring it
        // means a kick that has not yet moved any ball does not end the turn.
        if (IsMoving == false && mt.IsMotion && mt.IsKicked)
        {
            mt.IsMotion = false;



            // In online play, Player2's stopped shots are not resolved here, because IsTrueMove is
            // false on that turn.
            if (IsTrueMove()) {

                NextMove();

            }



        }




        if (!mt.IsKicked) { // если остановлены то показывать индикатор времени на ход и передавать ход

            if (timeToTurn >= Time.time) {
                // Example: TimeToTurn 30 with 12 s elapsed gives per = 18/30 = 0.6. The bar is
                // then at 60% width and its colour is gradient.Evaluate(0.4).
                float per = (timeToTurn - Time.time) / Players.CurrentPlayer.TimeToTurn;
                if (per < 0f) {
                    per = 0f;
                }
                if (per > 1f) {
                    per = 1f;
                }
                if (Players.CurrentPlayer == Players.Player1) {
                    timePlayer1.localScale = new Vector3(per, timePlayer1.localScale.y, timePlayer1.localScale.z);

                    timeSpPlayer1.color = gradient.Evaluate(1-per);

                }
                if (Players.CurrentPlayer == Players.Player2) {
                    timePlayer2.localScale = new Vector3(per, timePlayer2.localScale.y, timePlayer2.localScale.z);

                    timeSpPlayer2.color = gradient.Evaluate(1 - per);

                }
            }

            // When time runs out on a turn this client resolves, the turn ends as if a shot had
            // finished. NextMove restarts the timer, so this fires once per expiry.
            if (Time.time > timeToTurn && IsTrueMove()) {

                EndTime();

            }



        }




        if (IsKickPanelShow()) {

            kickPanel.SetActive(true);

        } else {

            kickPanel.SetActive(false);

        }





        pl = Players.CurrentPlayer;


    }

    void FixedUpdate () {}



    /// <summary>
    /// True only during startGame when the mover is Player1, or Player2 in ai or twoplayers mode.
    /// In online play, Player2's turns are handled by the other side.
    /// </summary>
    public static bool IsTrueMove() {

        bool isTrue = false;

        if (session.Instance.state == session.eState.startGame) {
            if (Players.CurrentPlayer == Players.Player1 ||
                (Players.CurrentPlayer == Players.Player2 && (session.typeGame == session.eTypeGame.ai || session.typeGame == session.eTypeGame.twoplayers))) {
                isTrue = true;
            }
        }

        return isTrue;

    }

    /// <summary>
    /// Like IsTrueMove, but it also requires that no shot is in progress. It leaves out ai mode, so
    /// the panel stays hidden on the AI's turn.
    /// </summary>
    public static bool IsKickPanelShow() {

        bool isTrue = false;

        if (session.Instance.state == session.eState.startGame && !mt.IsKicked) {

            if (Players.CurrentPlayer == Players.Player1 || (Players.CurrentPlayer == Players.Player2 && session.typeGame == session.eTypeGame.twoplayers)) {
                isTrue = true;
            }

        }

        return isTrue;

    }

    public void EndTime() {

        NextMove();

    }

    /// <summary>
    /// Same closing steps as NextMove, without the analysis: clears fouls, runs NextTurn on each
    /// ball and restarts the timer.
    /// </summary>
    public void ResetPlayerSet() {

        Rules.instance.ResetFouls();
        ClearBalls();
        SetTimeToTurn();

    }

    /// <summary>
    /// Order matters here. Pocketed balls are read and reported before the Rules analysis, the foul
    /// flags are read for the broadcast and messages before ResetFouls, and ClearBalls runs only
    /// after everything that inspects this shot's ball state.
    /// </summary>
    public void NextMove () {

        print("--------------------------------------------------------");
        
        

        

        print("Следующий ход");

        mt.IsKicked = false;

        // F holds every ball whose Type is not Null. It is the list the Rules analysis receives.
        List<Ball> F = new List<Ball>();

        foreach (Ball ball in CBalls) {

            if (ball.Type != Ball.BallType.Null) {
                F.Add(ball);
            }

            // Each pocketed ball is sent as a BallInLiza command carrying its number and its type
            // as text.
            if (ball.IsOnLuza) {

                SFSObject obj = new SFSObject();
                obj.PutUtfString("CMD", "BallInLiza");
                obj.PutInt("num", ball.Num);
                obj.PutUtfString("type", ball.Type.ToString());

                Net.AddSystemData(obj);

                // Only Player1's pockets earn experience: 5 per ball on an open table, 5 per ball
                // of the own group, and 10 for the 8-ball once the own group count is 0. Example:
                // a solid player pocketing two solids gets 10.
                if (Players.CurrentPlayer == Players.Player1) {
                    if (!Rules.instance.isSolid && !Rules.instance.isStrip) { // если стол открыт
                        Stats.AddExp(5);
                    }
                    if (Rules.instance.isSolid && ball.Type == Ball.BallType.Solid) {
                        Stats.AddExp(5);
                    }
                    if (Rules.instance.isStrip && ball.Type == Ball.BallType.Strip) {
                        Stats.AddExp(5);
                    }
                    if (Rules.instance.countSolidBalls == 0 && Rules.instance.isSolid && ball.Type == Ball.BallType.Ball8) {
                        Stats.AddExp(10);
                    }
                    if (Rules.instance.countStripBalls == 0 && Rules.instance.isStrip && ball.Type == Ball.BallType.Ball8) {
                        Stats.AddExp(10);
                    }
                }

                Stats.countBalls ++;


                print("Забили шар: " + ball.Num + " - " + ball.Type);

                // Solid and Strip balls go to their Lotok trays. Every other type goes to neither.
                switch (ball.Type) {

                    case Ball.BallType.Solid:
                        SolidLotok.SetBall(ball.Num);
                        break;

                    case Ball.BallType.Strip:
                        StripLotok.SetBall(ball.Num);
                        break;

                }

            }
        }

        if (Players.CurrentPlayer == Players.Player1) {

            // bitok's Ball component is passed as the cue ball alongside F.
            Rules.instance.AnalyzePlayer1(F, bitok.GetComponent<Ball>());

        } else if (Players.CurrentPlayer == Players.Player2) {
            // In online play, Player2's shot is not analysed on this client.
            if(session.typeGame == session.eTypeGame.ai || session.typeGame == session.eTypeGame.twoplayers) {

                Rules.instance.AnalyzePlayer2(F, bitok.GetComponent<Ball>());

            }
        }
        
        if (IsTrueMove()) {

            if (Players.CurrentPlayer == Players.Player1) {

                // Only Player1's client broadcasts the rule state after its own shot, so the other
                // side receives the foul, win and group flags.
                SFSObject bundle = new SFSObject();
                bundle.PutUtfString("CMD", "Rules");
                bundle.PutBool("foul8Ball", Rules.instance.foul8Ball);
                bundle.PutBool("foulCollisionBall", Rules.instance.foulCollisionBall);
                bundle.PutBool("foulCollisionBoard", Rules.instance.foulCollisionBoard);
                bundle.PutBool("foulNoCollision", Rules.instance.foulNoCollision);
                bundle.PutBool("foulOpeninBoard", Rules.instance.foulOpeninBoard);
                bundle.PutBool("foulWhiteBall", Rules.instance.foulWhiteBall);
                bundle.PutBool("foulWrongBall", Rules.instance.foulWrongBall);
                bundle.PutBool("foulNoBallInLuza", Rules.instance.foulNoBallInLuza);
                bundle.PutBool("isWinPlayer1", Rules.instance.isWinPlayer1);
                bundle.PutBool("isWinPlayer2", Rules.instance.isWinPlayer2);
                bundle.PutBool("IsSetupTypeBall", Rules.instance.IsSetupTypeBall);
                bundle.PutBool("isSolid", Rules.instance.isSolid);
                bundle.PutBool("isStrip", Rules.instance.isStrip);
                bundle.PutBool("isFirstMove", Rules.instance.isFirstMove);
                bundle.PutBool("isOpenTable", Rules.instance.isOpenTable);
                
                Net.AddSystemData(bundle);
            }


            if (Rules.instance.foul8Ball == true) {
                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }
            if (Rules.instance.foulCollisionBall == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }
            if (Rules.instance.foulCollisionBoard == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }
            // foulNoCollision and foulWhiteBall both set isHandBall. foulWhiteBall also returns
            // bitok to the board with ToBoard.
            if (Rules.instance.foulNoCollision == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
                Rules.instance.isHandBall = true;
            }
            if (Rules.instance.foulOpeninBoard == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }
            if (Rules.instance.foulWhiteBall == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");

                bitok.ToBoard();

                Rules.instance.isHandBall = true;
            }
            if (Rules.instance.foulWrongBall == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }
            if (Rules.instance.foulNoBallInLuza == true) {

                InfoInGame.instance.AddMessage("<color=green>" + loc.get("Transition") + "</color>");
            }



        }



        // A foul hands over the turn only if nobody has won. A win takes the second branch even
        // when a foul was flagged.
        if (Rules.instance.isFoul && Rules.instance.isWinPlayer1 == false && Rules.instance.isWinPlayer2 == false) 
        { //Есть фол?

            // In online play, the switch is made here only after Player1's own shot.
            if (Players.CurrentPlayer == Players.Player1 || session.typeGame == session.eTypeGame.ai || session.typeGame == session.eTypeGame.twoplayers) {

                Players.Switch();

            }

            debugText.text += "\nИграет: " + Players.CurrentPlayer.Name;

        } else if (Rules.instance.isWinPlayer1 || Rules.instance.isWinPlayer2) {//Если выиграл какойто игрок

            if(Players.CurrentPlayer == Players.Player1 || session.typeGame == session.eTypeGame.ai || session.typeGame == session.eTypeGame.twoplayers) {

                if (Rules.instance.isWinPlayer1) {
                    print("Победил:" + Players.Player1.Name);
                    debugText.text += "\nПобедил:" + Players.Player1.Name;
                }
                if (Rules.instance.isWinPlayer2) {
                    print("Победил:" + Players.Player2.Name);
                    debugText.text += "\nПобедил:" + Players.Player2.Name;
                }



                // On a Player1 win, Player1 gets 20 exp and the win is counted. On a Player2 win,
                // Player1 still gets 10 exp and the loss screen. countGames rises either way.
                Rules.instance.EndGame();
                EndLevel.instance.Show();


                Stats.countGames++;

                if (Rules.instance.isWinPlayer1) {
                    Stats.AddExp(20);

                    
                    EndLevel.instance.SetWin();
                    
                    Stats.countWins++;
                }
                if (Rules.instance.isWinPlayer2) {
                    Stats.AddExp(10);

                    EndLevel.instance.SetLose(false);
                }

            }
        }





        Rules.instance.ResetFouls();

        ClearBalls();



        SetTimeToTurn();

    }

    /// <summary>
    /// Calls NextTurn on every ball, in the order of Balls.
    /// </summary>
    public void ClearBalls() {

        foreach (Rigidbody2D ball in Balls) {

            ball.GetComponent<Ball>().NextTurn();

        }



    }
}
