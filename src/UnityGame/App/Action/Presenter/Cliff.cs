/*
 * Picks a cliff edge sprite for a tile from its neighbours on the stage floor grid. The tile's x
 * and z are floored to a cell, and the four offset cells are tested for cliff or bridge. The
 * resulting four flags must match a row of CheckFlag exactly. The first matching row index selects
 * both the sprite and the horizontal flip.
 */
using UnityEngine;
using UnityGame.Data;

using UnityGame.App.Action.Object;


using System.Linq;
using System.Collections.Generic; 

namespace UnityGame.App.Action.Presenter
{

public class Cliff : MonoBehaviour
{
    enum SpriteType
    {
        TBRL,
        TB,
        RL,
        TR,
        TL,
        BR,
        BL,
        T,
        B,
        R,
        L,
        Max,
    }

    static List<Vector2Int> CheckOffset= new List<Vector2Int>()
    { 
        new Vector2Int( 0, 1), 
        new Vector2Int( 0,-1),
        new Vector2Int( 1, 0), 
        new Vector2Int(-1, 0),
    };

    /// <summary>
    /// Rows line up by index with SpriteType, Flips and _Sprites. Only 11 of the 16 possible
    /// neighbour patterns appear, so the others match nothing.
    /// </summary>
    static bool[][] CheckFlag = new bool[][]
    { 
        new bool[]{ true,  true,  true,  true}, 
        new bool[]{ true,  true, false, false},
        new bool[]{false, false,  true,  true}, 
        new bool[]{ true, false,  true, false},
        new bool[]{ true, false, false,  true}, 
        new bool[]{false,  true,  true, false},
        new bool[]{false,  true, false,  true},
        new bool[]{ true, false, false, false},
        new bool[]{false,  true, false, false},
        new bool[]{false, false,  true, false},
        new bool[]{false, false, false,  true},
    };

    static bool[] Flips = new bool[]
    { 
        false,
        false,
        false,
        false,
        true,
        false,
        true,
        false,
        false,
        true,
        false,
    };


    [SerializeField]
    private List<Sprite> _Sprites;


    void Start()
    {
        FloorData floor = GameObject.FindWithTag("Stage").GetComponent<Stage>().Floor;
        int nX = Mathf.FloorToInt(transform.position.x);
        int nY = Mathf.FloorToInt(transform.position.z);

        // Order follows CheckOffset, e.g. only the (0,1) cell being cliff gives
        // {true,false,false,false}, which matches row 7 with no flip.
        bool[] neighbours = CheckOffset
            .Select(x => IsCliff(floor.GetNo(nX + x.x, nY + x.y)))
            .ToArray();
        int spriteIndex = CheckFlag.ToList().FindIndex(x => IsCheck(x, neighbours));

        var renderer = GetComponent<SpriteRenderer>();
        // With no matching row the renderer keeps whatever sprite it already had.
        if (spriteIndex >= 0)
        {
            renderer.sprite = _Sprites[spriteIndex];
            renderer.flipX = Flips[spriteIndex];
        }
    }

    bool IsCliff(FloorData.FloorNo no)
    {
        switch (no)
        {
            case FloorData.FloorNo.Cliff:
            case FloorData.FloorNo.Bridge:
                return true;
            default:
                return false;
        }
    }

    bool IsCheck(bool[] flags, bool[] neighbours)
    {
        return Enumerable.Range(0, flags.Length).Any(x => flags[x] != neighbours[x]) == false;
    }

}

}
