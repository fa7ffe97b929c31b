using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Pushable or pullable body that stacks on other pushables, snaps its rotation to the one below
/// and rides elevators; speed-based player killing comes from PlayerKiller.
/// </summary>
public class PullPushable : PlayerKiller
{
    public bool active = true; //czy obiekt moze byc odpychany/przyciagniety (false, jezeli pullPushPlatform jest dizactive)
    protected string soundMaterial = "Stone";//SoundEnum


    //punkty rogow obiektu (narazie 4)
    public Transform _rightTopPoint;
    public Transform _rightBottomPoint;
    public Transform _leftTopPoint;
    public Transform _leftBottomPoint;

    //pozycje rogow obiektu, ktore zostana uzyte w CheckBox, Raycast itp
    [HideInInspector]
    public Vector3 _relativeTopRightPoint = Vector3.zero;
    [HideInInspector]
    public Vector3 _relativeTopLeftPoint = Vector3.zero;
    [HideInInspector]
    public Vector3 _relativeBottomRightPoint = Vector3.zero;
    [HideInInspector]
    public Vector3 _relativeBottomLeftPoint = Vector3.zero;
    [HideInInspector]
    public Vector3 _relativeBottomMidPoint = Vector3.zero;

    //PlayerControllerv1 do sprawdzania czy jest w stanie pullpush
    [HideInInspector]
    public PlayerControllerv1 _controller;

    //Funkcja z GameSceneManager w OnPullPushStart() i OnPullPushEnd()
    //ustawia ta flage na true/false jezeli jestesmy/nie jestesmy w trybie pullPush
    [HideInInspector]
    public bool checkPlayerInterception = true;

    protected float _originalMass;//poczatkowa masa obiektu
    protected bool isBelowOccupied = false; //stoi czy nie stoi obiekt cos dolem na nim
    protected DynamicObjectTracker _movingPlatform; // gdy stoi na ruchomej platformie to sie z nia porusza

    [HideInInspector]
    public bool isFloatingOnWater;//plywa na wodzie

    [HideInInspector]
    public GameObject leftTouch;
    [HideInInspector]
    public GameObject rightTouch;
    [HideInInspector]
    public GameObject midTouch;

    [HideInInspector]
    public bool justLanded; //flaga dzieki ktorej dzwiek material+Drop zostaje uruchomiony  
    [HideInInspector]
    public bool isTopOccupied; //czy lezy na mnie inny klocek
    [HideInInspector]
    public PullPushable ppBelow;
    private Vector3 _capsuleCenterOffset;
    [HideInInspector]
    public float eulerZRotation; //rotacja obiektu w przedziale <0, 360>
    private float relativityAngle;

    private BoxCollider trigger; //collider ktory jest uzyty do owarcia zakresu wykrywania
    private Vector3 triggerSize; // rozmiar

    protected virtual void OnTriggerEnter(Collider col)
    {
        _controller = GameSceneManager.instance.GetActivePlayerController();

        if (col.CompareTag(TagHelper.Player))
            GameSceneManager.instance.playerController.AddPullPushTargetToList(_rb);
        else if (col.CompareTag(TagHelper.MagicalForm))
            GameSceneManager.instance.magicalController.AddPullPushTargetToList(_rb);

    }

    protected virtual void OnTriggerExit(Collider col)
    {
        if (col.CompareTag(TagHelper.Player))
            GameSceneManager.instance.playerController.RemovePullPushTargetFromList(_rb);
        else if (col.CompareTag(TagHelper.MagicalForm))
            GameSceneManager.instance.magicalController.RemovePullPushTargetFromList(_rb);
    }

    protected override void Start()
    {
        base.Start();
        AkSoundEngine.RegisterGameObj(this.gameObject);
        _originalMass = _rb.mass;
        _capsuleCenterOffset = new Vector3(0, 0.25f, 0);
        if (active) AddTrigger();
    }
    
    public virtual void activate()
    {
        active = true;
        AddTrigger();
    }
    public virtual void deactivate()
    {
        active = false;
        RemoveTrigger();
    }

    public string GetSoundMaterial()
    {
        return soundMaterial;
    }
    protected virtual void SetSoundMaterial(string name)
    {
        soundMaterial = name;
    }

    private float CalculateAngle(float angle)
    {
        return 0;
    }

    /// <summary>
    /// Remaps the four corner transforms to world-relative top/bottom/left/right each step, so
    /// ground and side checks still work after the body has rolled by quarter turns.
    /// </summary>
    protected override void FixedUpdate()
    {
        eulerZRotation = MathUtils.FixEulerAngle(transform.eulerAngles.z);
        float eulerZRot = MathUtils.Mod(_rb.rotation.eulerAngles.z, 360);
        // Each 90 degree sector picks which corner currently acts as top-right; boundaries at 45,
        // 135, 225 and 315 belong to the lower sector.
        if (315 < eulerZRot || eulerZRot <= 45)
        {
            _relativeTopRightPoint = _rightTopPoint.position;
            _relativeTopLeftPoint = _leftTopPoint.position;
            _relativeBottomLeftPoint = _leftBottomPoint.position;
            _relativeBottomRightPoint = _rightBottomPoint.position;
            relativityAngle = 0;
        }
        else if (45 < eulerZRot && eulerZRot <= 135)
        {
            _relativeTopRightPoint = _rightBottomPoint.position;
            _relativeTopLeftPoint = _rightTopPoint.position;
            _relativeBottomLeftPoint = _leftTopPoint.position;
            _relativeBottomRightPoint = _leftBottomPoint.position;
            relativityAngle = -90;
        }
        else if (135 < eulerZRot && eulerZRot <= 225)
        {
            _relativeTopRightPoint = _leftBottomPoint.position;
            _relativeTopLeftPoint = _rightBottomPoint.position;
            _relativeBottomLeftPoint = _rightTopPoint.position;
            _relativeBottomRightPoint = _leftTopPoint.position;
            relativityAngle = -180;
        }
        else if (225 < eulerZRot && eulerZRot <= 315)
        {
            _relativeTopRightPoint = _leftTopPoint.position;
            _relativeTopLeftPoint = _leftBottomPoint.position;
            _relativeBottomLeftPoint = _rightBottomPoint.position;
            _relativeBottomRightPoint = _rightTopPoint.position;
            relativityAngle = -270;
        }

        // Midpoint of the current bottom edge; the ground ray starts here.
        _relativeBottomMidPoint =
            new Vector3(
            (_relativeBottomLeftPoint.x + _relativeBottomRightPoint.x) / 2,
            (_relativeBottomLeftPoint.y + _relativeBottomRightPoint.y) / 2,
            (_relativeBottomLeftPoint.z + _relativeBottomRightPoint.z) / 2);

        if (active)
        {
            //sprawdza na czym obiekt stoi pod srodkiem swojej podstawy
            RaycastHit hit;
            // Only 0.2 units are probed below the base, so a body more than that above the ground
            // counts as airborne.
            midTouch = Physics.Raycast(_relativeBottomMidPoint, Vector3.down, out hit, 0.2f, -1, QueryTriggerInteraction.Ignore) ? hit.collider.gameObject : null;
            if (midTouch != null)
            {
                // The landing sound fires only on the step where support appears after a step
                // without it.
                if (!isBelowOccupied)
                {
                    justLanded = true;
                    AkSoundEngine.PostEvent(soundMaterial + "OnFloor", gameObject);
                }
                isBelowOccupied = true; //lezy na czyms
                if (ppBelow != null) ppBelow.isTopOccupied = false; // the old support is freed; set again below if it is still the one
                ppBelow = midTouch.GetComponent<PullPushable>(); //czy to moze okazac sie klockiem ? 
                if (ppBelow != null)
                {
                    ppBelow.isTopOccupied = true; //na tym "czyms" le¿y inny klocek
                    if (!ppBelow.isFloatingOnWater)
                    {
                        // A pushable resting on a non-floating pushable becomes kinematic so the
                        // stack does not slide; it turns non-kinematic again as soon as support is
                        // lost or the support floats.
                        _rb.isKinematic = true; // mo¿e byæ kinematyczny bo na nim k³adziemy inny klocek :D
                        if (ppBelow.midTouch != null && justLanded)
                        {
                            //niekoniecznie potrzebny breakable parent
                            BreakableParent breakableParent = ppBelow.midTouch.GetComponentInParent<BreakableParent>();
                            if (breakableParent != null)
                            {
                                BreakablePlatform breakablePlatform = ppBelow.midTouch.GetComponentInParent<BreakablePlatform>();
                                if (breakablePlatform != null)
                                {
                                    if (breakablePlatform.CompareTag(TagHelper.RedPlatform))
                                    {
                                        breakableParent.Break(Vector3.right);
                                    }
                                    else if (breakablePlatform.CompareTag(TagHelper.YellowPlatform) && CompareTag(TagHelper.PullPush0)) //czerwony klocek przeciow¿ó³tej platformie
                                    {
                                        breakableParent.Break(Vector3.right);
                                    }
                                }
                            }
                        }
                        float oldEulerAngle = MathUtils.FixEulerAngle(midTouch.transform.eulerAngles.z); //Rotacja tego obiektu na ktorym stoimy
                        float newEulerAngle = MathUtils.FixEulerAngle(_rb.transform.eulerAngles.z); // Rotacja naszego obiektu (klocka)

                        // Both angles are reduced to 0..90 so only the offset from the nearest
                        // quarter turn matters; e.g. support at 100 gives 10, block at 185 gives
                        // 5, so the block turns by +5.
                        float modOldAngle = oldEulerAngle % 90; //jezeli stoimy z boku to modulo zwroci 0, jezeli na rogu to zwroci 45. (to samo kazda dla kazdego multiplu wielkosci 90)
                        float modNewAngle = newEulerAngle % 90; // taka sama sama sytuacja dla naszego/ich obiektu
                        float additionAngle = modOldAngle - modNewAngle; // wiec zylibysmy w idealnym swiecie, tutaj udaje mu sie obliczyc raczej brzydko, czyli co by bylo gdyby obrocic o 0 stopni


                        // Corrections over 45 degrees are folded by 90 to take the shorter way;
                        // e.g. 80 - 10 = 70 becomes 70 - 90 = -20.
                        if (Mathf.Abs(additionAngle) > 45) // Jezeli wynik moze znokautowac nasz klocek czyli chcemy go obrocic o wiecej niz 45 stopni
                        {
                            if (additionAngle > 0)
                            {
                                additionAngle -= 90; // to obrot takowy by mial sens i byl jak najmniejszy
                            }
                            else
                            {
                                additionAngle += 90;
                            }
                        }


               
                        _rb.transform.eulerAngles = new Vector3(_rb.transform.eulerAngles.x, _rb.transform.eulerAngles.y, MathUtils.FixEulerAngle(_rb.transform.eulerAngles.z) + additionAngle); //i dodajemy to nasze zwrocenie kata, czasem trzeba zrotac w lewo, czasem w prawo

                        // If the base is less than 0.1 above the hit point it is lifted to exactly
                        // 0.1 above it, e.g. a gap of 0.04 gives a lift of 0.06, so the stacked
                        // block does not sink into the one below.
                        if (Mathf.Abs(hit.point.y - _relativeBottomMidPoint.y) < 0.1f) 
                        {
                            _rb.transform.position += (0.1f - Mathf.Abs(hit.point.y - _relativeBottomMidPoint.y)) * Vector3.up;
                        }
                    }
                    else
                    {
                        _rb.isKinematic = false;
                    }
                }
                else
                {
                    _rb.isKinematic = false;
                }
                justLanded = false;
            }
            else
            {
                isBelowOccupied = false; //nic nas nie podpiera
                justLanded = false;
                _rb.isKinematic = false; //mo¿na nas pchaæ, bo nic nie le¿y pod nami
                if (ppBelow != null)
                {
                    ppBelow.isTopOccupied = false; // to co le¿a³o pod nami ju¿ nie ma klocka na swoim wierzchu
                    ppBelow = null; // nie ma tam ju¿ tego klocka (bez znaczenia?)
                }
            }
        }

        // Only the body the active controller is currently pulling or pushing runs the movement
        // checks below.
        if (_controller && _controller.IsOnPullPush() && _rb == _controller.PullPushTarget)
        {
            //wlasna funkcja by sprawdzano czymy sie poruszamy
            SetMoving();

            float range = 0.05f;

            Collider collider = ColliderHelper.GetNonTriggerCollider(gameObject);

            // Adding relativityAngle leaves only the tilt relative to the remapped corners, so the
            // rays and boxes follow the slope the body rests on.
            float angle = (_rb.rotation.eulerAngles.z + relativityAngle) % 360;

            // Nothing carrying another block on top may be moved.
            if (isTopOccupied)
            {
                _controller.lockPullPushMovement();
            }

            else if (_controller.NormalizedXMovement < 0)
            {
                if (_controller.FacingLeft) //Sprawdza czy patrzymy w dobra strone aby ciagnac obiekt
                {

                    ResetTriggerSize();

                    //Sprawdza czy musiemy zatrzymac dzialanie controllera. Niestety nie podazam za wszystkim czym chce algorytm
                    RaycastHit raycastHit;
                    // A surface within 0.5 in the movement direction that is steeper than
                    // maxPullPushAngle locks movement; platformAngle below 178 excludes surfaces
                    // facing straight back at the ray.
                    Physics.Raycast(_relativeBottomLeftPoint, Quaternion.Euler(0, 0, angle) * Vector3.left, out raycastHit, 0.5f, LayerMask.GetMask(
                        LayerHelper.StaticEnvironment,
                        LayerHelper.StaticEnvironment2,
                        LayerHelper.StaticEnvironment3,
                        LayerHelper.DynamicEnvironment,
                        LayerHelper.DynamicEnvironment2),
                        QueryTriggerInteraction.Ignore);
                    if (raycastHit.collider != null)
                    {
                        float relativeAngle = Vector3.Angle(raycastHit.normal, Vector3.up);
                        float platformAngle = Vector3.Angle(raycastHit.normal, Quaternion.Euler(0, 0, angle) * Vector3.left);
                        if (relativeAngle > _controller.SlopeValues.maxPullPushAngle && platformAngle < 178)
                        {
                            _controller.lockPullPushMovement();
                        }
                    }

                    float distance = Vector3.Distance(_relativeTopLeftPoint, _relativeBottomLeftPoint);

                    //sprawdza czy idziemy i czy nie uderzymy o bok w wyniku pchania
                    if (!_controller.IsPullPushMovementLocked())
                    {
                        // Thin box just outside the leading side, 0.2 out and a third of the side
                        // height down, rotated with the body; any overlap means the block would
                        // hit something, so movement is locked.
                        if (Physics.CheckBox(
                            _relativeTopLeftPoint
                            + new Vector3(distance / 3 * Mathf.Sin(Mathf.Deg2Rad * angle) - 0.2f * Mathf.Cos(Mathf.Deg2Rad * angle), (-distance / 3) * Mathf.Cos(Mathf.Deg2Rad * angle) - 0.2f * Mathf.Sin(Mathf.Deg2Rad * angle), 0)
                            , new Vector3(range / 2, distance / 2, collider.bounds.extents.z),
                            Quaternion.Euler(new Vector3(0, 0, angle)),
                            ~LayerMask.GetMask(
                                LayerHelper.MagicalForm,
                                LayerHelper.Camera,
                                LayerHelper.TrapBullet,
                                LayerHelper.IgnorePlayer),
                                QueryTriggerInteraction.Ignore))
                        {
                            _controller.lockPullPushMovement();
                        }
                    }
                }
                else
                {
                    // Moving away from the block enlarges the trigger by half, so the player stays
                    // in range while pulling.
                    EnlargeTriggerSize();
                    _controller.unlockPullPushMovement();
                }
            }
            else if (_controller.NormalizedXMovement > 0) //patrzenie w prawo klocek ciagniemy
            {
                if (!_controller.FacingLeft)
                {
                    ResetTriggerSize();
                    RaycastHit raycastHit;
                    Physics.Raycast(_relativeBottomRightPoint, Quaternion.Euler(0, 0, angle) * Vector3.right, out raycastHit, 0.5f, LayerMask.GetMask(
                        LayerHelper.StaticEnvironment,
                        LayerHelper.StaticEnvironment2,
                        LayerHelper.StaticEnvironment3,
                        LayerHelper.DynamicEnvironment,
                        LayerHelper.DynamicEnvironment2),
                        QueryTriggerInteraction.Ignore);


                    if (raycastHit.collider != null)
                    {
                        float relativeAngle = Vector3.Angle(raycastHit.normal, Vector3.up);
                        float platformAngle = Vector3.Angle(raycastHit.normal, Quaternion.Euler(0, 0, angle) * Vector3.right);
                        if (relativeAngle > _controller.SlopeValues.maxPullPushAngle && platformAngle < 178)
                        {
                            _controller.lockPullPushMovement();
                        }
                    }

                    float distance = Vector3.Distance(_relativeTopRightPoint, _relativeBottomRightPoint);

                    if (!_controller.IsPullPushMovementLocked())
                    {
                        if (Physics.CheckBox(
                            _relativeTopRightPoint
                            + new Vector3(distance / 3 * Mathf.Sin(Mathf.Deg2Rad * angle) + 0.2f * Mathf.Cos(Mathf.Deg2Rad * angle), (-distance / 3) * Mathf.Cos(Mathf.Deg2Rad * angle) + 0.2f * Mathf.Sin(Mathf.Deg2Rad * angle), 0)
                            , new Vector3(range / 2, distance / 2, collider.bounds.extents.z),
                            Quaternion.Euler(new Vector3(0, 0, angle)),
                            ~LayerMask.GetMask(
                                LayerHelper.MagicalForm,
                                LayerHelper.Camera,
                                LayerHelper.TrapBullet,
                                LayerHelper.IgnorePlayer),
                                QueryTriggerInteraction.Ignore))
                        {
                            _controller.lockPullPushMovement();
                        }
                    }
                }
                else
                {
                    EnlargeTriggerSize();
                    _controller.unlockPullPushMovement();
                }
            }
            else
            {
                ResetTriggerSize();
                _controller.unlockPullPushMovement();
            }

            // If the player's capsule overlaps a DynamicEnvironment2 body, the target is nudged
            // 0.05 per step away from the player.
            if (!_controller.IsPullPushMovementLocked())
            {
                if (Physics.CheckCapsule(
                    _controller.transform.position + _capsuleCenterOffset,
                    _controller.transform.position - _capsuleCenterOffset,
                    0.3f,
                    LayerMask.GetMask(LayerHelper.DynamicEnvironment2),
                    QueryTriggerInteraction.Ignore))
                {
                    if (_controller.transform.position.x - _controller.PullPushTarget.position.x < 0)
                    {
                        _controller.PullPushTarget.transform.position += new Vector3(0.05f, 0, 0);
                    }
                    else
                    {
                        _controller.PullPushTarget.transform.position += new Vector3(-0.05f, 0, 0);
                    }
                }
            }
            
        } else
        {
            ResetTriggerSize();
            if (_controller != null && checkPlayerInterception)
            {
                Collider[] colliders = Physics.OverlapCapsule(
                        _controller.transform.position + _capsuleCenterOffset,
                        _controller.transform.position - _capsuleCenterOffset,
                        0.3f,
                        LayerMask.GetMask(LayerHelper.DynamicEnvironment, LayerHelper.DynamicEnvironment2),
                        QueryTriggerInteraction.Ignore);

                if (colliders.Length > 0)
                {
                    // When not being moved, a block overlapping the player's capsule is nudged
                    // 0.05 per step away from the player's side.
                    for (int i = 0; i < colliders.Length; i++) // na niknych mapach to jest potrzebne, jezeli jestesmy z lewej strony to popychamy do prawej i na odwtod
                    {
                        if (colliders[i].gameObject == gameObject)
                        {
                            if (_controller.transform.position.x - _rb.transform.position.x < 0) //jezeli na nim stoimy to sie przemiesz z delikatna sila
                            {
                                _rb.transform.position += new Vector3(0.05f, 0, 0);
                            }
                            else
                            {
                                _rb.transform.position += new Vector3(-0.05f, 0, 0);
                            }
                        }
                    }
                }
            }


            // The reach is extents.y * sqrt(2) plus 0.1, so a body rotated 45 degrees still finds
            // the platform under it.
            if (!_rb.isKinematic)
            {//przelatuje przez nimi, ma skrocony dystans przez rotacje
                RaycastHit rayCast = new RaycastHit();
                Physics.Raycast(
                _col.bounds.center,
                Vector3.down,
                out rayCast,
                (0.1f + _col.bounds.extents.y * Mathf.Sqrt(2)),
                LayerMask.GetMask(LayerHelper.DynamicEnvironment, LayerHelper.DynamicEnvironment2),
                QueryTriggerInteraction.Ignore);
                if (rayCast.collider != null)
                {
                    _movingPlatform = rayCast.collider.gameObject.GetComponent<DynamicObjectTracker>();
                    if (_movingPlatform != null && rayCast.collider.gameObject.GetComponent<SFElevator>() != null) 
                    {//Sprawdza kardynalnie czy to byl elevator z ktorego sie ruszamy, wiec nie ma sensu by ten skrypt sie pojawial gdzie indziej
                        // Carried by the elevator's displacement unless the known player is beside
                        // the block while not on ground, ledge or wall.
                        if (!(Physics.CheckBox(_col.bounds.center, new Vector3(_col.bounds.extents.x + 0.3f, _col.bounds.extents.y, _col.bounds.extents.z), Quaternion.identity, LayerMask.GetMask(LayerHelper.Player), QueryTriggerInteraction.Ignore) // sprawdza czy gracz jest przy obiekcie
                            && _controller != null && !_controller.IsOnGround() && !_controller.IsOnLedge() && !_controller.IsOnWall())) //sprawdza czy gracz nie stoi na ziemi, krawedzi ani scianie
                        {
                            transform.position += _movingPlatform.displacement;
                        }
                    }
                }
            }
            // PlayerKiller speed tracking only runs when this body is not the current pull-push
            // target.
            base.FixedUpdate();
        }

    }

    private void AddTrigger()
    {
        Collider collider = GetComponent<Collider>();
        if (collider)
        {
            trigger = this.gameObject.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // Trigger is 0.5 larger than the world size of the collider, divided by local scale
            // because BoxCollider.size is in local units; e.g. extents.x 1 and scale 2 give (0.5 +
            // 2) / 2 = 1.25.
            trigger.size = new Vector3((0.5f + collider.bounds.extents.x * 2) / this.gameObject.transform.localScale.x,
                                        (0.5f + collider.bounds.extents.y * 2) / this.gameObject.transform.localScale.y,
                                        0.5f);
            triggerSize = trigger.size;
        }
    }

    private void EnlargeTriggerSize()
    {
        if (trigger != null)
        {
            trigger.size = triggerSize * 1.5f;
        }
    }

    private void ResetTriggerSize()
    {
        if (trigger != null)
        {
            trigger.size = triggerSize;
        }
    }

    private void RemoveTrigger()
    {
        // Removes every trigger BoxCollider on the object, not only the one AddTrigger created.
        BoxCollider[] boxes = GetComponents<BoxCollider>();
        for (int i = boxes.Length - 1; i >= 0; i--)
        {
            if (boxes[i].isTrigger) Destroy(boxes[i]);
        }
    }
}
