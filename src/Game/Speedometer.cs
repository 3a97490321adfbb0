/*
 * Drives a segmented speed dial. A speed fraction from 0 to 1 is mapped to a segment index, and
 * UpdateSweetSpots paints the target bands. TestJumpSuccess grades the current index against those
 * bands and updates GameController's multiplier and sweet range. While rigging is on, UpdateDial
 * also clamps the index into the jump zone and pushes the clamped speed back to GameController.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class Speedometer : MonoBehaviour, NeonPlay.IDebugLogType
    {
        [SerializeField] private GameController gameController;
        [SerializeField] private List<UnityEngine.UI.Image> backGroundSegments = new List<UnityEngine.UI.Image>();
        [SerializeField] private List<UnityEngine.UI.Image> dialSegments = new List<UnityEngine.UI.Image>();
        [SerializeField] private Color playerColour, defaultLowerColourStart, defaultLowerColourEnd, defaultUpperColourStart, defaultUpperColourEnd, sweetColour, superSweetColour, perfectColour;
        public int segmentCount;
        private int perfectSize;
        [SerializeField] private RectTransform playerMarker;
        private int startSpot, endSpot;

        private int startSuperSpot, endSuperSpot, perfectSpot, playerPos;

        private bool riggingSpeed;

        // Start is called before the first frame update
        void Start()
        {
            // segmentCount holds the last index rather than the count, so full speed lands on the
            // last segment. For example, 21 segments give segmentCount 20, and a speed of 0.5 maps
            // to index 10.
            segmentCount = backGroundSegments.Count-1;
            for (int i = 0; i < backGroundSegments.Count; i++) {
                backGroundSegments[i].color = Color.Lerp(defaultLowerColourStart, defaultUpperColourEnd, (float)i / segmentCount);
            }
        }

        public void UpdateDial(float speed)
        {
            // Speed must stay within 0 to 1, or the index falls outside dialSegments. For example,
            // with segmentCount 20, a speed of 0.37 gives 7.4, which rounds to 7.
            playerPos = Mathf.RoundToInt(segmentCount * speed);
            playerMarker.position = dialSegments[playerPos].rectTransform.position;

            // While rigging, a position outside startSpot..endSpot is pinned to the nearer edge,
            // and the matching fraction is sent back so the car speed agrees with the dial.
            if (riggingSpeed) {
                if (playerPos < startSpot) {
                    playerPos = startSpot;
                    playerMarker.position = dialSegments[playerPos].rectTransform.position;
                    gameController.RigCarSpeed((float)playerPos / segmentCount);
                } else if (playerPos > endSpot) {
                    playerPos = endSpot;
                    playerMarker.position = dialSegments[playerPos].rectTransform.position;
                    gameController.RigCarSpeed((float)playerPos / segmentCount);
                }
            }
        }

        public void UpdateSweetSpots(int perfectTarget, int perfectSize, int sweetSize, int superSweetSize)
        {
            // The bands are perfectTarget plus or minus their size, clamped to valid indices. For
            // example, target 15 with sweetSize 4 and segmentCount 20 gives 11..19. perfectTarget
            // itself is not clamped and must already be a valid index.
            startSpot = Mathf.Clamp(perfectTarget - sweetSize, 0, segmentCount);
            endSpot = Mathf.Clamp(perfectTarget + sweetSize, 0, segmentCount);

            startSuperSpot = Mathf.Clamp(perfectTarget - superSweetSize, 0, segmentCount);
            endSuperSpot = Mathf.Clamp(perfectTarget + superSweetSize, 0, segmentCount);

            perfectSpot = perfectTarget;

            for (int i = 0; i < startSpot + 1; i++) {
                // Max(startSpot, 1) prevents division by zero when the sweet range starts at index
                // 0.
                backGroundSegments[i].color = Color.Lerp(defaultLowerColourStart, defaultLowerColourEnd, (float)i / Mathf.Max(startSpot, 1));
            }

            for (int i = endSpot; i < backGroundSegments.Count; i++) {
                // The divisor is at least 1 because endSpot is at most Count - 1. The fraction
                // runs from 0 up to just below 1.
                backGroundSegments[i].color = Color.Lerp(defaultUpperColourStart, defaultUpperColourEnd, (float)(i - endSpot) / (backGroundSegments.Count - endSpot));
            }

            // The paint order matters: clear, then sweet, then super-sweet, then perfect, so that
            // each narrower band overwrites the wider one.
            for (int i = 0; i < dialSegments.Count; i++) {
                dialSegments[i].color = Color.clear;
            }

            for (int i = startSpot; i < endSpot + 1; i++) {
                dialSegments[i].color = sweetColour;
            }

            for (int i = startSuperSpot; i < endSuperSpot + 1; i++) {
                dialSegments[i].color = superSweetColour;
            }

            // The loop starts at 1, so this paints perfectSpot ± (perfectSize - 1), and the centre
            // segment is painted afterwards. Edge indices are clamped, so they may repaint the end
            // segment.
            if (perfectSize > 0) {
                for (int i = 1; i < perfectSize; i++) {
                    dialSegments[Mathf.Clamp(perfectSpot + i, 0, segmentCount)].color = perfectColour;
                    dialSegments[Mathf.Clamp(perfectSpot - i, 0, segmentCount)].color = perfectColour;
                }
            }

            this.perfectSize = perfectSize;
            dialSegments[perfectSpot].color = perfectColour;
        }

        /// <summary>
        /// Returns how far into the overshoot zone the dial sits, from 0 to 1, or -1 when it is not
        /// past endSpot. For example, endSpot 14, segmentCount 20 and playerPos 17 give 0.5.
        /// </summary>
        public float SpeedIsGreaterThanEndSpot()
        {
            if (playerPos > endSpot) {
                return Mathf.InverseLerp(endSpot, segmentCount, playerPos);
            } else {
                return -1;
            }
        }

        public bool SpeedIsMax()
        {
            // Counts the top two segments as max. With segmentCount 20, playerPos 19 or 20 returns
            // true.
            if(playerPos < segmentCount-1){
                return false;
            }
            return true;
        }

        public void RigSpeedFTUE(bool toggle)
        {
            riggingSpeed = toggle;
        }

        public Vector3 GetBracketPosition(bool jumpZone, bool upper)
        {
            // jumpZone selects the edges of the sweet range. Otherwise the range is the overshoot
            // zone, from just past endSpot to the last dial segment, with Min keeping the index
            // valid.
            if (jumpZone) {
                if (upper) {
                    return dialSegments[endSpot].rectTransform.position;
                } else {
                    return dialSegments[startSpot].rectTransform.position;
                }
            } else {
                if (upper) {
                    return dialSegments[dialSegments.Count - 1].rectTransform.position;
                } else {
                    return dialSegments[Mathf.Min(endSpot + 1, segmentCount)].rectTransform.position;
                }
            }
        }

        public JumpSuccess TestJumpSuccess()
        {
            // The perfect check runs first. With perfectSize > 0 it accepts |playerPos -
            // perfectSpot| < perfectSize, which matches the painted band. With perfectSize 0 it
            // requires an exact hit.
            if (perfectSize > 0) {
                if (playerPos > perfectSpot - perfectSize && playerPos < perfectSpot + perfectSize) {
                    gameController.ModifyMultiplier(true);
                    gameController.ModifySweetRange();
                    return JumpSuccess.perfect;
                }
            } else if (playerPos == perfectSpot) {
                gameController.ModifyMultiplier(true);
                gameController.ModifySweetRange();
                return JumpSuccess.perfect;                
            }

            // The remaining grades are under, over, good and Ok. Good only adjusts the sweet
            // range, Ok lowers the multiplier as well, and under or over make no GameController
            // call.
            if (playerPos < startSpot) {
                return JumpSuccess.under;
            } else if (playerPos > endSpot) {
                return JumpSuccess.over;
            } else if (playerPos >= startSuperSpot && playerPos <= endSuperSpot) {
                gameController.ModifySweetRange();
                return JumpSuccess.good;
            } else {                
                gameController.ModifyMultiplier(false);
                gameController.ModifySweetRange();
                return JumpSuccess.Ok;
            }



        }
    }
}
