/*
 * Links a car model to the player's saved profile and drives its cosmetics and lights. MaxSpeed,
 * Acceleration, Clutch and Stars are read through ProfileData on every access, looked up by CarId.
 * Start fills Data from the player's owned cars or builds a fresh record. OnEnable mounts the
 * saved wheel disk and assigns a reflection cubemap. LateUpdate maps the RCC_CarControllerV3 brake
 * and direction inputs onto light emission or light-mesh visibility, and the colour methods swap
 * or tint body materials. CarId must be set before Start and OnEnable run, because nearly every
 * member keys its lookups on it.
 */
using UnityEngine;
using Core.Interface;

/// <summary>
/// Implements IPurchaseble through the Purchase method below.
/// </summary>
[System.Serializable]
public class Car : MonoBehaviour, IPurchaseble
{
    /// <summary>
    /// The key for every ProfileData and GameDataBase lookup in this class.
    /// DataBase.PlayerData.GetCarKey also turns it into the CarsFixed key.
    /// </summary>
    public int CarId;
    public string NameId;
    /// <summary>
    /// Set true in Start when the car is found in CarsFixed, or by a successful Purchase; nothing
    /// in this class sets it back to false.
    /// </summary>
    public bool IsPurchased;
    
    /// <summary>
    /// Cached in Start. LateUpdate and the MaxSpeed setter read it, so they need Start to have run
    /// on an object carrying RCC_CarControllerV3.
    /// </summary>
    private RCC_CarControllerV3 carController;

    [Header("Положение центра тяжести при нулевой скорости")]
    public Vector3 NullSpeedPosition;
    [Header("Положение центра тяжести повышенной скорости")]
    public Vector3 UpSpeedPosition;
    /// <summary>
    /// Assigned in Start. Purchase stores this same object into CarsFixed.
    /// </summary>
    public CarData Data;
    /// <summary>
    /// SearchBodyAndSwitch matches material slots against the name of element 0, then replaces
    /// element 0 with the material it swapped in.
    /// </summary>
    public Material[] BodyMaterial;
    public Material Color;
    public Material Custom;
    // NEW CAR LIGHT SYSTEM
    [Header ("Новый тип света(Mesh)")]
    public bool IsMeshLight;
    [Header ("Старый тип света(Material)")]
    public bool IsMaterialLight;
    [ConditionalHide("IsMeshLight", true)]
    public MeshRenderer _HeadLight;
    [ConditionalHide("IsMeshLight", true)]
    public MeshRenderer _BreakLight;
    [ConditionalHide("IsMeshLight", true)]
    public MeshRenderer _ReverceLight;

// MATERIAL
    [ConditionalHide("IsMaterialLight", true)]
    public Material HeadLight;
    [ConditionalHide("IsMaterialLight", true)]
    public Material BreakLight;
    [ConditionalHide("IsMaterialLight", true)]
    public Material ReverceLight;
    [ConditionalHide("IsMaterialLight", true)]
    public Material Plastic;
    [ConditionalHide("IsMaterialLight", true)]
    public Material Glass;

    /// <summary>
    /// One mount per wheel. SetDisk replaces the first child of each mount with a freshly spawned
    /// disk.
    /// </summary>
    public Transform[] WheelDummy;
    [HideInInspector]
    public Material WheelMaterial;
    [HideInInspector]
    public Material TuningMaterial;

    private IPurchaseble _purchasebleImplementation;

    /// <summary>
    /// The getter reads the profile record on every access. The setter writes one value into both
    /// the controller's maxspeed and the profile, keeping the two equal.
    /// </summary>
    public float MaxSpeed 
    { 
        get { return (ProfileData.Instance.PlayerData.GetCarById(CarId).MaxSpeed); }
        set { carController.maxspeed = ProfileData.Instance.PlayerData.GetCarById(CarId).MaxSpeed = value; }
    }

    /// <summary>
    /// Only the profile value changes; unlike MaxSpeed, the controller is not updated.
    /// </summary>
    public float Acceleration 
    { 
        get { return (ProfileData.Instance.PlayerData.GetCarById(CarId).Acseleration) ; }
        set { ProfileData.Instance.PlayerData.GetCarById(CarId).Acseleration = value; }
    }

    public float Clutch
    {
        get { return (ProfileData.Instance.PlayerData.GetCarById(CarId).Clutch); }
        set { ProfileData.Instance.PlayerData.GetCarById(CarId).Clutch = value; }
    }

    public float Stars
    {
        get { return (ProfileData.Instance.PlayerData.GetCarById(CarId).Stars); }
    }

    void Start()
    {
        carController = GetComponent<RCC_CarControllerV3>();
        // AI-driven cars skip the profile lookup, so their Data and IsPurchased keep their
        // serialized values.
        if (carController.AIController)
            return;
        // A linear scan over owned-car keys, comparing each one with this car's key. The first
        // match supplies the saved Data and marks the car purchased.
        foreach(string key in ProfileData.Instance.PlayerData.CarsFixed.Keys)
        {
            if (key != DataBase.PlayerData.GetCarKey(CarId))
                continue; 
            Data = ProfileData.Instance.PlayerData.CarsFixed[key];
            IsPurchased = true;
            return;
        }
        // When no owned entry exists, Data becomes a new CarData for this id with RentType.FULL
        // and 0.
        Data = new CarData(CarId,RentType.FULL,0);
    }

    void OnEnable()
    {
        // A SideInspector is added every time the car is enabled while the play type is not MENU.
        if (GameManager.Instance.GetTypePlay() != TypePlay.MENU)
            gameObject.AddComponent<SideInspector>();
        // The wheels start with the disk index saved at DiskAndColorIndex[0] in the profile.
        SetDisk(ProfileData.Instance.PlayerData.GetCarById(CarId).DiskAndColorIndex[0]);  
        var meshs = GetComponentsInChildren<MeshRenderer>();
        // Needs a reflectionCustom object in the scene, and only its first cubemap is used. It is
        // set on shared materials, so every renderer using those materials changes, not just this
        // car.
        var cubemaps = FindObjectOfType<reflectionCustom>().CubeMaps;
        foreach(var mesh in meshs)
        {
            if (mesh!= null)
            {
                foreach(var m in mesh.sharedMaterials)
                {
                    if (m != null && m.HasProperty("_CubMap"))
                        m.SetTexture("_CubMap",cubemaps[0]);
                }
            }
            
        }
    }

    private void Lighting(Material lightMat, float input)
    {
      // Each call moves emission a fraction Time.deltaTime * 20 of the way toward input. At 60 fps
      // that is about a third of the gap, so the light eases in over a few frames. Below 20 fps
      // the fraction reaches 1, Lerp clamps it, and the value snaps straight to input.
      lightMat.SetFloat("_Intensive_Emission", Mathf.Lerp(lightMat.GetFloat("_Intensive_Emission"), input, Time.deltaTime * 1 * 20));
    }
    
    private void MeshLighting(MeshRenderer meshRenderer, bool trigger)
    {
        meshRenderer.enabled = trigger;
    }
    /// <summary>
    /// For every child renderer tagged Body, replaces each slot whose material name equals
    /// BodyMaterial[0].name with Color or Custom, skipping slots that already hold the target. Any
    /// type other than "Color" or "Custom" changes nothing.
    /// </summary>
    private void SearchBodyAndSwitch(string type)
    {
        var renderers = GetComponentsInChildren<Renderer>();
        Debug.Log("Search Mats");
        foreach (var current in renderers)
        {
            if (current.gameObject.CompareTag("Body"))
            {
                for(int i = 0; i < current.sharedMaterials.Length; i++)
                {
                    switch(type)
                    {
                        case "Color": if (current.sharedMaterials[i].name == BodyMaterial[0].name)
                            if (current.sharedMaterials[i].name != Color.name)
                            {
                                var array = current.materials;
                                array[i] = Color;
                                current.materials = array;
                            }
                        break;
                         case "Custom": if (current.sharedMaterials[i].name == BodyMaterial[0].name)
                            if (current.sharedMaterials[i].name != Custom.name)
                            {
                                var array = current.materials;
                                array[i] = Custom;
                                current.materials = array;
                            }
                        break;
                    }                    
                }
            }
        }
        // Recording the new material in BodyMaterial[0] makes the next search match this
        // material's name instead of the previous one.
        switch(type)
        {
            case "Color": BodyMaterial[0] = Color; break;
            case "Custom": BodyMaterial[0] = Custom; break;
        }
    }
    
        void LateUpdate()
        {
            if (!IsMeshLight)
            {
            // The brake light goes to 1 while brake input is at least 0.1. Otherwise it sits at
            // 0.3 with low beams on and 0 with them off, so the tail lamps glow dimly alongside
            // the headlights.
            Lighting(BreakLight, carController.lowBeamHeadLightsOn == false ? (carController._brakeInput >= 0.1f ? 1 : 0) : (carController._brakeInput >= 0.1f ? 1 : 0.3f));
            // The reverse light is lit only while the controller's direction is -1.
            Lighting(ReverceLight, carController.direction == -1 ? 1 : 0);
            }
            else
            {
            // Mesh lights are shown or hidden outright. Both branches yield "visible only while
            // brake input is at least 0.1", so low beams give no dim state here.
            MeshLighting(_BreakLight, carController.lowBeamHeadLightsOn == false ? (carController._brakeInput >= 0.1f ? true : false) : (carController._brakeInput >= 0.1f ? true : false));
            MeshLighting(_ReverceLight,carController.direction == -1 ? true : false);
            }
        }

    /// <summary>
    /// Applies colour entry index from the car's GameDataBase record. A non-empty SkinId switches
    /// the body to Custom and loads the texture Cars/CustomCarSkin/&lt;SkinId&gt; from Resources.
    /// Otherwise the body switches to Color and receives the hex colour as _ColorDiffuse. These
    /// properties are set on the Color or Custom material asset itself, so every renderer sharing
    /// it changes.
    /// </summary>
    public void SetStylingColor(int index)
    {
        var color = GameData.Instance.GameDataBase.GetCarById(CarId).Colors[index];
        var _color = ColorConverter.HexToColor(color.HexColor);
        if (!string.IsNullOrEmpty(color.SkinId))
        {
            SearchBodyAndSwitch("Custom");
           BodyMaterial[0].SetTexture("_Castom_Diffuse", Resources.Load<Texture>("Cars/CustomCarSkin/" + color.SkinId));
        }
        else
        {
            SearchBodyAndSwitch("Color");
            BodyMaterial[0].SetColor("_ColorDiffuse", _color);
            _color.a = 0;
        }
    }
    /// <summary>
    /// Same steps as SetStylingColor, but the index comes from the profile's saved ColorBodyIndex.
    /// </summary>
    public void SetCurrentColor()
    {
         int index = ProfileData.Instance.PlayerData.GetCarById(CarId).ColorBodyIndex;
         var color = GameData.Instance.GameDataBase.GetCarById(CarId).Colors[index];
         var _color = ColorConverter.HexToColor(color.HexColor);
         if (!string.IsNullOrEmpty(color.SkinId))
         {
            SearchBodyAndSwitch("Custom");
            BodyMaterial[0].SetTexture("_Castom_Diffuse", Resources.Load<Texture>("Cars/CustomCarSkin/" + color.SkinId));
         }
         else
         {
            SearchBodyAndSwitch("Color");
             BodyMaterial[0].SetColor("_ColorDiffuse", _color);
             _color.a = 0;
         }
    }
    /// <summary>
    /// Scans every child renderer regardless of tag. Any material whose lower-cased name contains
    /// "body" gets the skin texture when SkinId is set, and then _ColorDiffuse. Without a skin, the
    /// colour's alpha is zeroed first. Renderer.materials returns per-renderer copies, so shared
    /// assets are untouched.
    /// </summary>
    public void SetColorByIndex(int index, bool makeCopyOfMaterial)
    {
        var color = GameData.Instance.GameDataBase.GetCarById(CarId).Colors[index];
        var _color = ColorConverter.HexToColor(color.HexColor);
        var renderers = GetComponentsInChildren<Renderer>();
        foreach(var current in renderers)
        {
            for (int i = 0; i < current.materials.Length; i++)
            {
                var mat = current.materials[i];
                if (mat.name.ToLower().Contains("body"))
                {
                    if (!string.IsNullOrEmpty(color.SkinId))
                        mat.SetTexture("_Castom_Diffuse", Resources.Load<Texture>("Cars/CustomCarSkin/" + color.SkinId));
                    else
                        _color.a = 0;
                    mat.SetColor("_ColorDiffuse", _color);
                }
            }
        }
    }
    /// <summary>
    /// For each wheel mount, destroys its first child if it has one, then spawns disk index from
    /// the car's Disks list, loaded by id under "Disks/". Destroy is deferred to the end of the
    /// frame, so the old disk still exists while this runs.
    /// </summary>
    public void SetDisk(int index)
    {
        foreach (var current in WheelDummy)
        {
            if (current.childCount > 0)
                Destroy(current.GetChild(0).gameObject);

            var disk = Instantiate(GameManager.Instance.LoadedOther("Disks/" + GameData.Instance.GameDataBase.GetCarById(CarId).Disks[index].Id), current);
            // Resets the mount itself to its parent's origin, not just the new disk.
            current.localPosition = Vector3.zero;
            disk.transform.localPosition = Vector3.zero;
            disk.transform.localEulerAngles = Vector3.zero;
            disk.tag = "Disks";
        }
    }
    /// <summary>
    /// CheckMoney is asked first, with false as its third argument. Only if it passes does the car
    /// get marked owned, added to CarsFixed under its key, made the current car, and charged
    /// through GameManager.Purchase; otherwise nothing changes.
    /// </summary>
    public void Purchase(int price, MoneyType typeMoney, MoneySource source = MoneySource.Unknown)
    {
        if (GameManager.Instance.CheckMoney(price, typeMoney, false))
        {
            IsPurchased = true;
            ProfileData.Instance.PlayerData.CarsFixed.Add(DataBase.PlayerData.GetCarKey(CarId), Data);
            ProfileData.Instance.PlayerData.SetCurrentCarID(CarId);
            GameManager.Instance.Purchase(price, typeMoney, source);
        }
    }
    // Set layer for shadow
    public void moveShadowToRCCLayer()
    {
        // Only direct children are checked. Any child whose name contains "shadow", in any letter
        // case, moves to layer 8.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.ToLower().Contains("shadow"))
            {
                child.gameObject.layer = 8;
            }
        }
    }
}
