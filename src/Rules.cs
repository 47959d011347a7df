/*
 * Referees one eight-ball shot at a time from the state of the balls after it. StartGame resets
 * the table state. After a shot, AnalyzePlayer1 or AnalyzePlayer2 sets foul and win flags, updates
 * the remaining-ball counters and may assign groups; those methods only ever set foul flags to
 * true, so ResetFouls has to run between shots or old fouls carry over. isSolid and isStrip record
 * the group Player1 owns, and Player2 owns the other one, which is why the Player2 method and the
 * Player2 branch of GetLegalBall read the opposite type and counter.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

public class Rules : MonoBehaviour
{
    #region public vars


    /// <summary>
    /// Set by StartGame and cleared by the first analysis while isOpenTable is false. The 8-ball
    /// win checks run before it is cleared, so that first shot can never win by pocketing the 8.
    /// </summary>
    public bool isFirstMove;//первый ход. контроллер ошибочного выигрыша в начале

    /// <summary>
    /// False from StartGame until a shot without foul pockets a ball or records any collision. The
    /// group checks, the pot-nothing foul and group assignment run only while it is true.
    /// </summary>
    public bool isOpenTable;//открытый стол
    public bool isHandBall;//боерый в руке

    /// <summary>
    /// isStrip and isSolid name Player1's group once it is assigned; both false means there is no
    /// group yet.
    /// </summary>
    public bool isStrip;//последнии шары
    public bool isSolid;//полные шары

    /// <summary>
    /// True only for the analysis that assigned the groups, because every analysis clears it first.
    /// </summary>
    public bool IsSetupTypeBall;//первый удар после установки мяча. Не фол

    public bool isHomeBall;//играем полными/полосатыми

    public bool isFoul;//фол

    public bool foulWrongBall;//неправильный шар
    public bool foul8Ball;//фол 8 шаром
    public bool foulWhiteBall;//фол осталась белый в лузе
    public bool foulCollisionBoard;//фол при столкновении с бортом
    public bool foulCollisionBall;//фол при столкновении с шаром
    public bool foulNoCollision;//фол при промазывании
    public bool foulOpeninBoard;//если остаются один шар: шар остается на столе, это один из возможных случаев определения, что стол закрыт
    public bool foulNoBallInLuza;//после открытого стола должен быть забит шар в лузу

    /// <summary>
    /// Set only by the analyze methods and cleared only by StartGame, so a win persists across
    /// later analyses.
    /// </summary>
    public bool isWinPlayer1;//победа игрока
    public bool isWinPlayer2;//победа игрока

    /// <summary>
    /// Balls of each group still on the table. They start at 7 and drop by one for each ball of
    /// that type reporting IsOnLuza in an analysis; at 0 they make the 8 the owner's legal ball.
    /// </summary>
    public int countStripBalls = 7;//счетчик забитых полосаток
    public int countSolidBalls = 7;//счетчик забитых полных

    public float stokCounter;

    #endregion

    #region private vars

    /// <summary>
    /// Assigned in Awake from the Rules component on this object, so other scripts can use it only
    /// after Awake has run.
    /// </summary>
    public static Rules instance;
    #endregion

    #region Основные функции

    // Use this for initialization
    void Awake()
    {
        instance = this;
    }
    #endregion

    #region При старте игры

    public void StartGame()
    {
        isOpenTable = false;//закрываем стол
        // The hand ball is granted only when Player1 shoots first, and this class never clears the
        // flag.
        if (Players.CurrentPlayer == Players.Player1) isHandBall = true;//Даем биток 1ому игроку первым

        isHomeBall = true;//выставляем в начале по умолчанию(полные шары) ИЗМЕНЕНИЕ!
        isSolid = false;
        isStrip = false;

        isFirstMove = true;

        countStripBalls = 7;//счетчик забитых полосаток
        countSolidBalls = 7;//счетчик забитых полных

        isWinPlayer1 = false;
        isWinPlayer2 = false;

        session.Instance.state = session.eState.startGame;
    }


    /// <summary>
    /// Invoke calls StartGame by name after time seconds, so renaming StartGame silently breaks
    /// this delayed start.
    /// </summary>
    public void StartGameTime(float time)
    {
        Invoke("StartGame", time);
    }

    public void EndGame()
    {
        session.Instance.state = session.eState.endGame;
    }

    public void RestartGame()
    {
        StartGame();
    }

    #endregion

    #region Логика игры

    /// <summary>
    /// Clears only the foul flags; win flags, counters, groups and IsSetupTypeBall keep their
    /// values.
    /// </summary>
    public void ResetFouls() //Сбрасывает все ошибки
    {
        foulWrongBall = false;
        foulWhiteBall = false;
        foulOpeninBoard = false;
        foulNoCollision = false;
        foulNoBallInLuza = false;
        foulCollisionBoard = false;
        foulCollisionBall = false;
        foul8Ball = false;

        isFoul = false;
    }

    /// <summary>
    /// Referees a Player1 shot in a fixed order: bitok fouls, then the 8-ball win and loss checks
    /// against pre-shot counters, then counter updates, then cushion and opening checks, then group
    /// rules and assignment on an open table. Expects bitok non-null and the foul flags cleared,
    /// since this method only sets them.
    /// </summary>
    public void AnalyzePlayer1(List<Ball> Balls, Ball bitok)
    {
        int ballsOnLuzeWithoutBitok = 0;//шаров в лузе без биток
        int allCollisions = 0;//всего призошло столкновений шариков
        bool isOnBoard = false;//на столе есть шар
        int onBoard = 0;//кол-во шаров на столе

        IsSetupTypeBall = false;//сброс расстановки

        // A pocketed bitok is a foul, and it also disables the 8-ball win check below.
        if (bitok.IsOnLuza)
        {
            foulWhiteBall = true;
            isFoul = true;//если биток в лузе = белый фол
        }

        //проверка, был ли удар по шару
        if (bitok.CollisionsList.Count() == 0)
        {
            // No entry in bitok.CollisionsList means it touched no ball. The later first-contact
            // checks index CollisionsList[0] only when this flag is false, so the list then has an
            // entry.
            foulNoCollision = true;
            isFoul = true;
        }

        //Фол 8 шарика
        if (!foulWhiteBall)//если есть фол, то следующие проверки бессмысленны
        {
            // Player1 wins when its group counter was already 0 before this shot and the 8 is
            // pocketed, for example isSolid with countSolidBalls 0. On the first move this never
            // triggers.
            foreach (var ball in Balls)
            {
                if (isSolid && countSolidBalls == 0 || isStrip && countStripBalls == 0)
                {
                    if (ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza && !isFirstMove)
                    {
                        isWinPlayer1 = true;
                    }
                }                
            }
        }


        //считаем на сколько оббили шаров о бортики
        foreach (var ball in Balls)
        {
            allCollisions += ball.CollisionsList.Count;
            if (ball.OnBoard)
            {
                isOnBoard = true;
                onBoard += 1;
            }
            //8 шарик раньше времени(не зависит от столкновений)
            if (isSolid && countSolidBalls > 0 ||
                isStrip && countStripBalls > 0 ||
                !isStrip && !isSolid)
            {
                // Pocketing the 8 while Player1's group still has balls, or before groups exist,
                // loses the game. The counters are still pre-shot here, so with countSolidBalls 1,
                // dropping the last solid and the 8 together makes isWinPlayer2 true.
                if (ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza)
                {
                    foul8Ball = true;
                    isFoul = true;

                    //Игрок 1 (потерял приемущество)
                    isWinPlayer2 = true;
                }
            }
            // The group is cleared and the 8 is pocketed, but a bitok foul was already found, so
            // the game goes to Player2.
            if ((isSolid && countSolidBalls == 0 || isStrip && countStripBalls == 0) && ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza && !isFirstMove && isFoul)
            {
                foul8Ball = true;
                isFoul = true;

                //8-й забил следующим ударом после своих, но был фол
                isWinPlayer2 = true;
            }
        }

        //100% условия проверки фола
        /* а) Есть фол
         * а) Проверяем на случай фола, если шар остался в лузе
         * б) Проверяем чьи шары лежат в лузе, сверяя открытый стол и тип своего шарика
         * в) проблема в определении столкновения если только биток

         * г) не забил ни один шар но есть столкновение
         * г) если шар не забит, но есть столкновения = удар правильный
         * д) если шар не забит, и нет столкновений = фол обязательно
         */

        //по кол-ву свалившихся в луза
        foreach (var ball in Balls)
        {
            // Every ball with IsOnLuza is counted. The 8 adds to ballsOnLuzeWithoutBitok but
            // changes no group counter.
            if (ball.IsOnLuza)
            {            
                ballsOnLuzeWithoutBitok++;
                
                //просматриваем свалившийся ли шар свой по типу
                if (ball.Type == Ball.BallType.Strip)
                {
                    countStripBalls--;
                }
                if (ball.Type == Ball.BallType.Solid)
                {
                    countSolidBalls--;
                }
            }
        }

        // Writes the pocket count and the OnBoard count to the Unity console for each shot.
        print("Забито шаров: " + ballsOnLuzeWithoutBitok + " | " + "Достигнули бортов: " + onBoard);
        // A shot after which no ball reports OnBoard is a cushion foul.
        if (!isOnBoard)
        {
            foulCollisionBoard = true;
            isFoul = true;
        }

        // Before the table opens, a shot that pockets nothing and records no collision on any ball
        // is a foul. A foul-free shot with a pot or any collision opens the table; for example, no
        // pot but two collisions opens it. isFirstMove is cleared either way.
        if (!isOpenTable)
        {
            if (ballsOnLuzeWithoutBitok == 0 && allCollisions < 1)
            {
                foulOpeninBoard = true;
                isFoul = true;
            }
            if (!isFoul)
            {
                if (ballsOnLuzeWithoutBitok > 0 || allCollisions > 0)
                {
                    isOpenTable = true;
                    isHomeBall = false;
                }
            }
            isFirstMove = false;
        }



        // Group rules apply only on an open table, and only when neither win flag was set by this
        // or an earlier shot.
        if (isOpenTable && !isWinPlayer1 && !isWinPlayer2)//стол открыт (игра ведется)
        {

            // The first ball bitok touched must belong to Player1's group. While no group is
            // assigned, neither check fires.
            if (!foulNoCollision)//если биток столкнулся хоть с одним шариком
            {
                //если неправильный шар столкнулся(касание нужного шара определяем по первому в списке).
                //Нужен спиок, потому что касаться могло несколько шаров сразу.
                if (isStrip && bitok.CollisionsList[0].Type != Ball.BallType.Strip)
                {
                    foulCollisionBall = true;
                    isFoul = true;
                }
                if (isSolid && bitok.CollisionsList[0].Type != Ball.BallType.Solid)
                {
                    foulCollisionBall = true;
                    isFoul = true;
                }

                //должен быть забит шар
                if (ballsOnLuzeWithoutBitok > 0 && !isFoul)
                {
                    //пробиваем неправильный шар
                    if (isStrip && Balls.Where(ballLuze => ballLuze.IsOnLuza && ballLuze.Type == Ball.BallType.Solid).ToList().Count() > 0 ||
                        isSolid && Balls.Where(ballLuze => ballLuze.IsOnLuza && ballLuze.Type == Ball.BallType.Strip).ToList().Count() > 0)
                    {
                        // With no earlier foul, dropping any ball of Player2's group is this foul,
                        // even if a Player1 ball also dropped.
                        foulNoBallInLuza = true;
                        isFoul = true;
                    }
                }
            }

            //если забит первый шар, автомат решает свой он или альтернативный
            if (ballsOnLuzeWithoutBitok == 1 && !isFoul && !isFirstMove && !isStrip && !isSolid)
            {
                // Groups are assigned when exactly one ball dropped with no foul and none are
                // assigned yet, and Player1 takes that ball's type. If the ball is the 8, neither
                // branch runs.
                Ball myball = Balls.Where(ballLuze => ballLuze.IsOnLuza).ToList()[0];

                //если шар Solid
                if (myball.Type == Ball.BallType.Solid)
                {
                    // Player1's group goes to the left tray and the other group to the right;
                    // AnalyzePlayer2 keeps the same left-for-Player1 layout.
                    Main.instance.SolidLotok.SetType(Lotok.eType.Solid, Lotok.eSide.left);
                    Main.instance.StripLotok.SetType(Lotok.eType.Strip, Lotok.eSide.right);

                    isOpenTable = true;                    
                    isHomeBall = false;                    
                    isSolid = true;

                    IsSetupTypeBall = true;
                }

                //Если шар Striped
                if (myball.Type == Ball.BallType.Strip)
                {
                    Main.instance.SolidLotok.SetType(Lotok.eType.Solid, Lotok.eSide.right);
                    Main.instance.StripLotok.SetType(Lotok.eType.Strip, Lotok.eSide.left);

                    isOpenTable = true;
                    isHomeBall = false;
                    isStrip = true;

                    IsSetupTypeBall = true;
                }
            }

            if (ballsOnLuzeWithoutBitok == 0 && onBoard == 0 && !isFoul)//если ужарил, но нет ни одного столкновения(а) + шары не потерялись(г)
            {
                foulCollisionBoard = true;
                isFoul = true;
            }
            // On an open table, a foul-free shot that pockets nothing is flagged foulNoBallInLuza,
            // so every such shot ends with isFoul true.
            if (ballsOnLuzeWithoutBitok == 0 && onBoard > 0 && !isFoul)//если ужарил, но нет ни одного столкновения (е)
            {
                foulNoBallInLuza = true;
                isFoul = true;
            }
        }


    }

    /// <summary>
    /// Mirrors AnalyzePlayer1 for Player2, who owns the group opposite to isSolid and isStrip. The
    /// win and early-8 checks read the other counter, an early 8 sets isWinPlayer1, and the
    /// first-contact and wrong-pocket checks use the inverted types.
    /// </summary>
    public void AnalyzePlayer2(List<Ball> Balls, Ball bitok)
    {
        int ballsOnLuzeWithoutBitok = 0;//шаров в лузе без биток
        int allCollisions = 0;//всего призошло столкновений шариков
        bool isOnBoard = false;//на столе есть шар
        int onBoard = 0;//кол-во шаров на столе

        IsSetupTypeBall = false;//сброс расстановки

        if (bitok.IsOnLuza)
        {
            foulWhiteBall = true;
            isFoul = true;//если биток в лузе = белый фол
        }

        //проверка, был ли удар по шару
        if (bitok.CollisionsList.Count() == 0)
        {
            foulNoCollision = true;
            isFoul = true;
        }

        //Фол 8 шарика
        if (!foulWhiteBall)//если есть фол, то следующие проверки бессмысленны
        {
            foreach (var ball in Balls)
            {
                // Player2 wins when its own group (solids when isStrip is set) was already empty
                // before this shot and the 8 drops.
                if (isStrip && countSolidBalls == 0 || isSolid && countStripBalls == 0)
                {
                    if (ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza && !isFirstMove)
                    {
                        isWinPlayer2 = true;                      
                    }
                }               
            }
        }


        //считаем на сколько оббили шаров о бортики
        foreach (var ball in Balls)
        {
            allCollisions += ball.CollisionsList.Count;
            if (ball.OnBoard)
            {
                isOnBoard = true;
                onBoard += 1;
            }
            //8 шарик раньше времени(не зависит от столкновений)
            if (isStrip && countSolidBalls > 0 ||
                isSolid && countStripBalls > 0 ||
                !isStrip && !isSolid)
            {
                // Pocketing the 8 while Player2's group still has balls, or before groups exist,
                // hands the win to Player1.
                if (ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza)
                {
                    foul8Ball = true;
                    isFoul = true;

                    //Игрок 2 (потерял приемущество)
                    isWinPlayer1 = true;
                }
            }
            // As for Player1: the group is cleared and the 8 drops, but with a cue-ball foul.
            if ((isStrip && countSolidBalls == 0 || isSolid && countStripBalls == 0) && ball.Type == Ball.BallType.Ball8 && ball.IsOnLuza && !isFirstMove && isFoul)
            {
                foul8Ball = true;
                isFoul = true;
                isWinPlayer1 = true;
            }
        }
        

        //100% условия проверки фола
        /* а) Есть фол
         * а) Проверяем на случай фола, если шар остался в лузе
         * б) Проверяем чьи шары лежат в лузе, сверяя открытый стол и тип своего шарика
         * в) проблема в определении столкновения если только биток

         * г) не забил ни один шар но есть столкновение
         * г) если шар не забит, но есть столкновения = удар правильный
         * д) если шар не забит, и нет столкновений = фол обязательно
         */

        //по кол-ву свалившихся в луза
        foreach (var ball in Balls)
        {
            if (ball.IsOnLuza)
            {
                ballsOnLuzeWithoutBitok++;

                //просматриваем свалившийся ли шар свой по типу
                if (ball.Type == Ball.BallType.Strip)
                {
                    countStripBalls--;
                }
                if (ball.Type == Ball.BallType.Solid)
                {
                    countSolidBalls--;
                }
            }
        }


        print("Забито шаров: " + ballsOnLuzeWithoutBitok + " | " + "Достигнули бортов: " + onBoard);
        if (!isOnBoard)
        {
            foulCollisionBoard = true;
            isFoul = true;
        }

        if (!isOpenTable)
        {
            if (ballsOnLuzeWithoutBitok == 0 && allCollisions < 1)
            {
                foulOpeninBoard = true;
                isFoul = true;
            }
            if (!isFoul)
            {
                if (ballsOnLuzeWithoutBitok > 0 || allCollisions > 0)
                {
                    isOpenTable = true;
                    isHomeBall = false;
                }
            }
            isFirstMove = false;
        }



        if (isOpenTable && !isWinPlayer1 && !isWinPlayer2)//стол открыт (игра ведется)
        {

            // isSolid means Player2 owns stripes, so its first contact must be a stripe; under
            // isStrip it must be a solid.
            if (!foulNoCollision)//если биток столкнулся хоть с одним шариком
            {
                //если неправильный шар столкнулся(касание нужного шара определяем по первому в списке).
                //Нужен спиок, потому что касаться могло несколько шаров сразу.
                if (isSolid && bitok.CollisionsList[0].Type != Ball.BallType.Strip)
                {
                    foulCollisionBall = true;
                    isFoul = true;
                }
                if (isStrip && bitok.CollisionsList[0].Type != Ball.BallType.Solid)
                {
                    foulCollisionBall = true;
                    isFoul = true;
                }
                
                //должен быть забит шар
                if (ballsOnLuzeWithoutBitok > 0 && !isFoul)
                {
                    //пробиваем неправильный шар
                    if (isSolid && Balls.Where(ballLuze => ballLuze.IsOnLuza && ballLuze.Type == Ball.BallType.Solid).ToList().Count() > 0 ||
                        isStrip && Balls.Where(ballLuze => ballLuze.IsOnLuza && ballLuze.Type == Ball.BallType.Strip).ToList().Count() > 0)
                    {
                        // Dropping a ball of Player1's group is Player2's wrong-pocket foul.
                        foulNoBallInLuza = true;
                        isFoul = true;
                    }
                }
            }

            //если забит первый шар, автомат решает свой он или альтернативный
            if (ballsOnLuzeWithoutBitok == 1 && !isFoul && !isFirstMove && !isStrip && !isSolid)
            {
                Ball myball = Balls.Where(ballLuze => ballLuze.IsOnLuza).ToList()[0];

                //если шар Striped
                if (myball.Type == Ball.BallType.Strip)
                {
                    // A stripe pocketed by Player2 gives Player2 stripes and Player1 solids, so
                    // isSolid is set and the solid tray stays on the left.
                    Main.instance.SolidLotok.SetType(Lotok.eType.Solid, Lotok.eSide.left);
                    Main.instance.StripLotok.SetType(Lotok.eType.Strip, Lotok.eSide.right);

                    isOpenTable = true;
                    isHomeBall = false;
                    isSolid = true;

                    IsSetupTypeBall = true;
                }

                //Если шар Solid
                if (myball.Type == Ball.BallType.Solid)
                {
                    Main.instance.SolidLotok.SetType(Lotok.eType.Solid, Lotok.eSide.right);
                    Main.instance.StripLotok.SetType(Lotok.eType.Strip, Lotok.eSide.left);

                    isOpenTable = true;
                    isHomeBall = false;
                    isStrip = true;

                    IsSetupTypeBall = true;
                }

            }

            if (ballsOnLuzeWithoutBitok == 0 && onBoard == 0 && !isFoul)//если ужарил, но нет ни одного столкновения(а) + шары не потерялись(г)
            {
                foulCollisionBoard = true;
                isFoul = true;
            }
            if (ballsOnLuzeWithoutBitok == 0 && onBoard > 0 && !isFoul)//если ужарил, но нет ни одного столкновения (е)
            {
                foulNoBallInLuza = true;
                isFoul = true;
            }

        }



    }

    //Провекра легальный мяч или нет
    public bool GetLegalBall(Ball ball)
    {
        // Starts false and any matching rule makes it true. A CurrentPlayer that is neither player
        // gets false for every ball.
        bool result = false;
        //Для игрока 1
        if (Players.CurrentPlayer == Players.Player1)
        {
            // Example: Player1 with isStrip and countStripBalls 0 gets true only for the 8, since
            // the stripe rule needs a count above 0.
            if (!isSolid && !isStrip && ball.Type != Ball.BallType.Ball8) result = true; //если стол закрыт => нелегальны только 8-шар

            if (isStrip && ball.Type == Ball.BallType.Strip && countStripBalls > 0) result = true; //стол открыт + свой тип шара not empty

            if (isSolid && ball.Type == Ball.BallType.Solid && countSolidBalls > 0) result = true; //стол открыт + свой тип шара not empty

            if (isSolid && countSolidBalls == 0 && ball.Type == Ball.BallType.Ball8) result = true; //если остался последний шар

            if (isStrip && countStripBalls == 0 && ball.Type == Ball.BallType.Ball8) result = true; //если остался последний шар
        }
        //Для игрока 2
        if (Players.CurrentPlayer == Players.Player2)
        {
            // Player2's rules swap the types: with isSolid, stripes are legal while
            // countStripBalls is above 0, and after that only the 8 is.
            if (!isSolid && !isStrip && ball.Type != Ball.BallType.Ball8) result = true; //если стол закрыт => нелегальны только 8-шар

            if (isSolid && ball.Type == Ball.BallType.Strip && countStripBalls > 0) result = true; //стол открыт + свой тип шара not empty

            if (isStrip && ball.Type == Ball.BallType.Solid && countSolidBalls > 0) result = true; //стол открыт + свой тип шара not empty

            if (isStrip && countSolidBalls == 0 && ball.Type == Ball.BallType.Ball8) result = true; //если остался последний шар

            if (isSolid && countStripBalls == 0 && ball.Type == Ball.BallType.Ball8) result = true; //если остался последний шар
        }

        return result;

    }

    #endregion


    #region Удалить - for test!
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    #endregion
}
