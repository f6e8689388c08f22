// Part of the start: the game scene's Player object as the scene file would hold it: the hero the player moves, its
// rig under "FacingMirror" (the hero prefab's skins) and the grid of moves under it.
using System;
using Spriter2UnityDX;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class GameScene
    {
        static partial void BuildPlayer()
        {
            _player = SceneKit.Obj("Player", null, typeof(Player), typeof(CharacterControllerHuman), typeof(LifespanTracker));

            GameObject mirror = SceneKit.Obj("FacingMirror", _player.transform);
            BuildRig(mirror.transform, typeof(EntityRenderer), typeof(Animator));

            // Its renderers in hierarchy order: the centre, west, north, east and south moves, then the cursor.
            GameObject grid = SceneKit.Obj("ActionGrid", _player.transform, typeof(ActionGrid));
            foreach (Direction direction in Enum.GetValues(typeof(Direction)))
            {
                GameObject cell = SceneKit.Obj(direction == Direction.None ? "Center" : direction.ToString(), grid.transform, typeof(SpriteRenderer));
                cell.GetComponent<SpriteRenderer>().sprite = SceneKit.Art("move");
                Coords offset = Coords.DirectionToCoords(direction);
                cell.transform.localPosition = new Vector3(offset.x, offset.y, 0f);
            }
            SceneKit.Obj("Cursor", grid.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().sprite = SceneKit.Art("cursor");
        }

        // A hero's rig: one SpriteRenderer a part, with the hero prefab's skins.
        public static void BuildRig(Transform parent, params Type[] components)
        {
            GameObject entity = SceneKit.Obj("Entity", parent, components);
            CharacterRig rig = entity.AddComponent<CharacterRig>();
            rig.Skins = Resources.Load<GameObject>("Characters/Hero").GetComponentInChildren<CharacterRig>(true).Skins;

            foreach (CharacterRigPart part in Enum.GetValues(typeof(CharacterRigPart)))
                SceneKit.Obj(part.ToString(), entity.transform, typeof(SpriteRenderer));
        }
    }
}
