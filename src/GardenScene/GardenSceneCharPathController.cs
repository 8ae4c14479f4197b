/*
 * Holds inspector-set references to a floor path controller and a path, plus a start delay and a
 * walking flag; Awake does nothing.
 */
using LDFW.Math;
using UnityEngine;

namespace GardenScene
{
    public class GardenSceneCharPathController : MonoBehaviour
    {
        public GardenSceneFloorPathController floorPathController;
        
        public LDFWPath path;

        public float startDelay;

        public bool isWalking = false;


        void Awake()
        {
            
        }

      
    }
}
