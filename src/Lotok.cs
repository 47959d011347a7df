/*
 * Shows the balls recorded for one side in a row of slots. state[i] marks slot i as filled and
 * numInGoal lists the ball numbers; Start creates both, so Start must run before SetType or
 * SetBall. SetBall records a number and fills the first free slot: from the left for the left
 * side, from the right for the right side. SetType sets type and side, recolours the slots, moves
 * and animates the object, then passes numInGoal back through SetBall. ResetState empties
 * everything and triggers the hide animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Lotok : MonoBehaviour {

    public enum eSide
    {
        none,
        left,
        right
    }

    public enum eType
    {
        None,
        Solid,
        Strip,
    }

    public eSide Side;
    public eType Type;

    public SpriteRenderer[] slots;
    
    public Color32 EnabColor;
    public Color32 DisabColor;

    bool[] state;

    public Sprite[] SolidSprite;
    public Sprite[] StripSprite;

    public Transform leftPos;
    public Transform rightPos;

    public List<int> numInGoal;
    
    public void SetType(eType type, eSide side) {
        Type = type;
        Side = side;


        // None clears the sprites and shows every slot in EnabColor. Solid and Strip colour each
        // slot by state: filled in EnabColor, empty in DisabColor.
        switch (Type)
        {
            case eType.None:
                foreach (SpriteRenderer slot in slots) {
                    slot.sprite = null;
                    slot.color = EnabColor;
                }
                break;
            case eType.Solid:
                for (int i = 0; i < slots.Length; ++i) {
                    if (state[i]) {
                        slots[i].color = EnabColor;
                    }

                    if (!state[i]) {
                        slots[i].color = DisabColor;
                    }
                }
                break;
            case eType.Strip:
                for (int i = 0; i < slots.Length; ++i) {
                    if (state[i]) {
                        slots[i].color = EnabColor;
                    }

                    if (!state[i]) {
                        slots[i].color = DisabColor;
                    }
                }
                break;
        }

        // With side none the position is unchanged and no side trigger fires.
        if (Side == eSide.left) {
            transform.position = leftPos.position;
        }
        if (Side == eSide.right) {
            transform.position = rightPos.position;
        }

        if (Side == eSide.left) {
            GetComponent<Animator>().SetTrigger("left");
        }
        if (Side == eSide.right) {
            GetComponent<Animator>().SetTrigger("right");
        }

        // SetBall does not add a number that is already listed, so this loop does not grow
        // numInGoal.
        foreach (int num in numInGoal) {
            SetBall(num);
        }
    }

    public void ResetState() {
        for (int i = 0; i < state.Length; ++i) {
            state[i] = false;
            slots[i].sprite = null;
            slots[i].color = DisabColor;
        }

        numInGoal.Clear();

        GetComponent<Animator>().SetTrigger("hide");
    }

    public void SetBall(int num) {
        if (!numInGoal.Contains(num)) {
            numInGoal.Add(num);
        }

        // Ball 3 uses SolidSprite[2] and ball 11 uses StripSprite[2]. Numbers 0, 8 and anything 16
        // or higher are only recorded and never shown. The loops cover slots 0 to 6, so slots
        // needs at least 7 entries; when all 7 are filled, the ball gets no slot.
        if (num > 0 && num < 8) {
            if (Side == eSide.left) {
                for (int i = 0; i < 7; ++i) {
                    if (state[i] == false) {
                        state[i] = true;
                        slots[i].color = EnabColor;
                        slots[i].sprite = SolidSprite[num - 1];
                        break;
                    }
                }
            }
            if (Side == eSide.right) {
                // The right side fills from slot 6 downward, mirroring the left side.
                for (int i = 6; i >= 0; --i) {
                    if (state[i] == false) {
                        state[i] = true;
                        slots[i].color = EnabColor;
                        slots[i].sprite = SolidSprite[num - 1];
                        break;
                    }
                }
            }
        }
        if (num > 8 && num < 16) {
            if (Side == eSide.left) {
                for (int i = 0; i < 7; ++i) {
                    if (state[i] == false) {
                        state[i] = true;
                        slots[i].color = EnabColor;
                        slots[i].sprite = StripSprite[num - 9];
                        break;
                    }
                }
            }
            if (Side == eSide.right) {
                for (int i = 6; i >= 0; --i) {
                    if (state[i] == false) {
                        state[i] = true;
                        slots[i].color = EnabColor;
                        slots[i].sprite = StripSprite[num - 9];
                        break;
                    }
                }
            }
        }
    }

    void Start() {
        // state is sized to match slots, and ResetState walks both arrays by the same index.
        state = new bool[slots.Length];
        numInGoal = new List<int>();
        ResetState();

        SetType(eType.None, eSide.none);
    }
    // Update is called once per frame
    void Update() {

    }
}
