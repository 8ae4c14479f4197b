using UnityEngine;

namespace GardenScene
{
    /// <summary>
    /// The guest on each character prefab: its sounds and dandelion come from the prefab, and its
    /// colliders are put on its own object.
    /// </summary>
    public class GardenSceneCharacterController : CharacterController
    {
        [Header("Sound IDs")]
        public string eatSound = string.Empty;
        public string drinkSound = string.Empty;
        public string waitToEatSound = string.Empty;
        public string idleSound = string.Empty;
        public string cheerSound = string.Empty;
        public string pickupSound = string.Empty;
        public string runSound = string.Empty;
        public string floatSound = string.Empty;
        public string fallToGroundSound = string.Empty;
        public string sitSound = string.Empty;
        public string shockSound = string.Empty;

        protected new void Awake()
        {
            eatSoundID = eatSound;
            drinkSoundID = drinkSound;
            waitToEatSoundID = waitToEatSound;
            idleSoundID = idleSound;
            cheerSoundID = cheerSound;
            pickupSoundID = pickupSound;
            runSoundID = runSound;
            floatSoundID = floatSound;
            fallToGroundSoundID = fallToGroundSound;
            sitSoundID = sitSound;
            shockSoundID = shockSound;
            // Each guest has its own dandelion in the folder, named by its type.
            dandelionResourceLocation = "GardenScene/Dandelion/" + characterType;
            base.Awake();
        }

        /// <summary>
        /// A box around the guest while it walks or floats in the scene, so the party props it
        /// bumps into get their trigger.
        /// </summary>
        public override void AddFlyingBoxCollider()
        {
            BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.center = new Vector3(0f, 0.4f, 0f);
            boxCollider.size = new Vector3(0.6f, 0.8f, 0.6f);
            gameObject.AddComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// The capsule that food and tea are dropped on; its middle is at mouth height, 0.4 above
        /// the guest's origin.
        /// </summary>
        public override void GenerateEatingCollider()
        {
            eatingCollider = gameObject.AddComponent<CapsuleCollider>();
            eatingCollider.center = new Vector3(0f, 0.4f, 0f);
            eatingCollider.radius = 0.3f;
            eatingCollider.height = 0.8f;
        }
    }
}
