/*
 * Builds a fan of items around this object's Y axis and rotates the fan in response to drags.
 * InstantiateItems creates one item per PizzaOrder, chaining each to the previous one by a turn of
 * angleStep, and loads its textures by mtlName. InitRotValues then centres the fan and computes
 * centerAngle. LateUpdate drives the rotation by pizzaStatus: Emerging damps from ±150° to
 * centerAngle and then switches to Normal, Normal follows the angle set by RotateTo with elastic
 * limits and inertia on release, and Disappearing damps toward ±150°. Emerge needs
 * InstantiateItems to have run first, because it uses initRot and centerAngle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// tag becomes the item's name and itemTag, and mtlName selects its textures. argDict may be null;
/// when present, this class reads its keys "center", "ADText" and "instanceId".
/// </summary>
public class PizzaOrder
{
    public string tag;
    public string mtlName;
	public Dictionary<string,string> argDict;
}

[RequireComponent(typeof(Collider))]
public class PizzaScrollView : MonoBehaviour {

    /// <summary>
    /// Offset in degrees from which items roll in and to which they roll out, signed by RollDir.
    /// </summary>
    private const float EMERGE_DISAPPER_ANGLE = 150.0f;
    private float lastAngle = 0;
    public GameObject itemPrefab;

    public float draggingFollowTime;  //拖拽滤波参数
    public float postDragTime;
    public float emergeTime;
    public float disappearTime;       //缩回去的时间

    public float MinAngle;
    public float MaxAngle;

    Quaternion initRot;
    float angle;
    float omega; //角速度
    /// <summary>
    /// Damping velocity used after release, seeded from omega when a drag ends.
    /// </summary>
    float omegaInert; //角速度 惯性 松手的时候
    ContinuousGesturePhase dragStatus = ContinuousGesturePhase.None;
    float lastMoveSpeed;
    public float postDragForceFactor;

    PizzaStatus pizzaStatus = PizzaStatus.None;

    public Vector3 initScale;       //initLocalRotation  + angle -> transform.rotatation(global) 上一帧的角度.
    public Vector3 initLocalRotation;
    public float spawnR;
    public float angleStep;
    private float centerAngle;   //中心角度，以马达下峰那一张为中心的目标角度 （这个一次性初始化计算出来，不轻易改动）
    private int itemCnt;		 //总共生成的数目
    /// <summary>
    /// Tolerance in degrees for deciding that emergence has reached centerAngle.
    /// </summary>
    float eps = 0.1f;
    /// <summary>
    /// Restored by clearPizza so the Rotate in InitRotValues starts from the same base each time
    /// instead of accumulating.
    /// </summary>
    Quaternion awakeRotation;


    void Awake()
    {
        pizzaStatus = PizzaStatus.None;
        lastAngle = 0;
        dragStatus = ContinuousGesturePhase.None;
        awakeRotation = this.transform.rotation;
    }



    void clearPizza()
    {
        pizzaStatus = PizzaStatus.None;
        lastAngle = 0;
        dragStatus = ContinuousGesturePhase.None;
        angle = 0;
        omega = 0;
        omegaInert = 0;
        this.transform.rotation = awakeRotation;
    }

	void Start() {
	
	}

    void InitRotValues(int centerIdx)        //进入之前清空pizza！
    {
        // Turns the root back by half the total spread so the fan's middle faces the original
        // direction. For example, 5 items at 30° turn it by -60°.
        this.transform.Rotate(new Vector3(0, angleStep * -0.5f * (itemCnt - 1), 0));
        initRot = this.transform.rotation;
        foreach (Transform trans in this.transform)
        {
            var comp = trans.GetComponent<PizzaScrollViewItem>();
            if (!comp)
            {
                continue;
            }
            // Called after the root is turned, so each item's InitRotValue sees the already
            // centred pose.
            comp.InitRotValue();
        }

        //计算中心 centerAngle
        if (centerIdx < 0)
        {
            centerAngle = 0;
        }
        else
        {
            // Target rotation that brings item centerIdx to the middle. With 5 items and a 30°
            // step, index 3 gives -30 and index 2 gives 0, and -1 (no centre) also gives 0.
            centerAngle = -angleStep * (centerIdx - (itemCnt - 1) * 0.5f);
        }
    }

    GameObject MakePoseItem(int idx, string itemTag, Dictionary<string, string> args)
    {
        GameObject item = Instantiate(itemPrefab, this.transform.position, Quaternion.identity) as GameObject;
		if(itemTag.Contains("match_bisai"))
		{
			
			item.name =  itemTag;
			item.transform.parent =  this.transform;
		}
		else
		{
        	item.transform.parent = this.transform;
        	item.name = itemTag;
		}
		
        
        item.transform.localRotation = Quaternion.Euler(initLocalRotation);
        item.transform.localScale = initScale;

        // The item was spawned at the root's position, so after parenting this pushes it out by
        // spawnR along the parent's local z.
        item.transform.localPosition += new Vector3(0, 0, spawnR);
        //初始化  PizzaScrollViewItem 类
        var comp = item.GetComponent<PizzaScrollViewItem>();
        comp.ItemIdx = idx;
        comp.itemTag = itemTag;
		
		StringBuilder strBuilder = new StringBuilder();
		strBuilder.AppendFormat("{0} : {1} : {2}", comp.ItemIdx, comp.itemTag, item.name);
		Debug.Log(strBuilder.ToString()+args);
		
		// With null args only the index and tag are set. With "instanceId", a tag containing
		// "match_" reads FieldData, filling slot 2 with the entry text and slot 1 with the first
		// prize count when any prize exists. Any other tag reads RoomData for the bottom and entry
		// texts.
		if(args != null)
		{
			comp.SetArgs(args);
			
			if(args.ContainsKey("ADText"))
			{
				comp.SetADText(args["ADText"]);
			}
			if(args.ContainsKey("instanceId"))
			{
				if(itemTag.Contains("match_"))
				{
					FieldData data = MiscData.Instance().getFieldData(args["instanceId"]);
					if(data != null)
					{
					comp.SetText("报名费"+data._entry.ToString(),2);
					if(data._listPrize.Count>0)
					{	
						 comp.SetText(data._listPrize[0]._count.ToString(),1);
					}
					
					}
				}
				
					else
				{
					RoomData data = MiscData.Instance().getRoomData(args["instanceId"]);
					if(data != null)
					{
						comp.SetButtomText("一番 "+data.baseBet.ToString());
						comp.SetEntryText(data.entry.ToString()+" 准入");
					}
				}
			}
		}
			
	
        return item;
    }
	

	public void InstantiateItems(List<PizzaOrder> orders)
	{
		// An empty list returns before clearPizza, leaving the current state and children
		// untouched.
		if (orders.Count < 1)
		{
			return;
		}
		
		// Keeps the first item hidden once it has been measured. Emerge later reactivates every
		// child through SetItemsActive(true).
		bool bKeepForward = false;
		
		clearPizza();

		
		int centerIdx = -1;

		itemCnt = orders.Count;
		GameObject firstItem = MakePoseItem(0, orders[0].tag, orders[0].argDict);
		// If several orders carry "center", the last one wins, because later items overwrite
		// centerIdx.
		if (orders[0].argDict != null && orders[0].argDict.ContainsKey("center"))
		{
			centerIdx = 0;
		}
		string texPath = "UI_Texture/Lobby/" + orders[0].mtlName;
        // Material slot 1 gets the diffuse texture and a "_nor" normal map. Resources.Load returns
        // null when a path is missing.
        firstItem.renderer.materials[1].mainTexture = Resources.Load<Texture>(texPath);
         
        string normalMapPath = "UI_Texture/Lobby/" + orders[0].mtlName + "_nor";
        firstItem.renderer.materials[1].SetTexture("_BumpMap", Resources.Load<Texture>(normalMapPath));


        // topPlane keeps a texture only when mtlName lacks "bisai" and a matching diffuse texture
        // loads; otherwise it is deactivated.
        if (firstItem.transform.FindChild("topPlane") != null)
        {
            if (orders[0].mtlName.Contains("bisai") == false)
            {
                string topPlaneTexPath = "Model/Texture/Diffuse/" + orders[0].mtlName;
                Texture tex = Resources.Load<Texture>(topPlaneTexPath);
                    
                if (null != tex)
                {
                    firstItem.transform.FindChild("topPlane").renderer.material.mainTexture = tex;
                }
                else
                {
                    firstItem.transform.FindChild("topPlane").gameObject.SetActive(false);
                }
            }
            else
            {
                firstItem.transform.FindChild("topPlane").gameObject.SetActive(false);
            }
            
        }



        //位移量
        Vector3 disp = firstItem.transform.position - this.transform.position;
        float r = disp.magnitude;
        firstItem.SetActive(bKeepForward);

        Vector3 lastPos = firstItem.transform.position;
        Quaternion lastRot = firstItem.transform.rotation;

        // Half of a polygon side whose apothem is r. For example, r = 2 with a 30° step gives
        // 2·tan15° ≈ 0.536. Each next item copies the previous pose, moves this far along local
        // right, turns angleStep about local z and moves again, so the items form the sides of a
        // regular polygon around the root.
        float halfAngleLen = r * Mathf.Tan(Mathf.Deg2Rad * (angleStep / 2.0f)); //需要前移的
		for (int i = 1; i < orders.Count; ++i)
		{
			GameObject item = MakePoseItem(i, orders[i].tag, orders[i].argDict);
			if (orders[i].argDict != null && orders[i].argDict.ContainsKey("center"))
			{
				centerIdx = i;
			}

			//依次生成对应的
			item.transform.position = lastPos; //生成相同位置和角度对象
			item.transform.rotation = lastRot;

			item.transform.Translate(halfAngleLen * Vector3.right);
			item.transform.rotation = lastRot * Quaternion.Euler(new Vector3(0, 0, angleStep));

			item.transform.Translate(halfAngleLen * Vector3.right);
			lastPos = item.transform.position;
			lastRot = item.transform.rotation;


            texPath = "UI_Texture/Lobby/" + orders[i].mtlName;
            item.renderer.materials[1].mainTexture = Resources.Load<Texture>(texPath);


            normalMapPath = "UI_Texture/Lobby/" + orders[i].mtlName + "_nor";
            item.renderer.materials[1].SetTexture("_BumpMap", Resources.Load<Texture>(normalMapPath));

            if (item.transform.FindChild("topPlane") != null)
            {
                string topPlaneTexPath = "Model/Texture/Diffuse/" + orders[i].mtlName;
                if(orders[i].mtlName.Contains("bisai") == false)
                {
                    Texture tex = Resources.Load<Texture>(topPlaneTexPath);
                    if (null != tex)
                    {
                        item.transform.FindChild("topPlane").renderer.material.mainTexture = tex;
                    }
                    else
                    {
                        item.transform.FindChild("topPlane").gameObject.SetActive(false);
                    }
                }
                else
                {
                       item.transform.FindChild("topPlane").gameObject.SetActive(false);
                }
                
            }
        }

		Debug.Log("centerIdx " + centerIdx);
		//下面是中心化的工作
		InitRotValues(centerIdx);
	}
	
	/// <summary>
	/// Same loading as InstantiateItems, except that every name containing "bisai" shares one
	/// normal map.
	/// </summary>
	void setObjectMaterial(GameObject item, string name)
	{
		string texPath = "UI_Texture/Lobby/" + name;
        item.renderer.materials[1].mainTexture = Resources.Load<Texture>(texPath);

		//比赛的Nor
		string normalMapPath = "UI_Texture/Lobby/" + name + "_nor";
		if(name.Contains("bisai"))
		{
			normalMapPath = "UI_Texture/Lobby/bisai1_nor";
		}
        item.renderer.materials[1].SetTexture("_BumpMap", Resources.Load<Texture>(normalMapPath));
	}

    void SetMaterialsAlpha(Renderer r, float alpha)
    {
        foreach (var v in r.materials)
        {
            if (v.name == "paiBei")
            {
                
            }
        }

    }

    /// <summary>
    /// Casts only against this object's own collider, up to 1000 units. On a miss it returns false
    /// with a zero vector.
    /// </summary>
    bool GetWorldPos(Vector2 screenPos, out Vector3 res)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        RaycastHit hit;
        hit = new RaycastHit();
        if (!collider.Raycast(ray, out hit, 1000))
        {
            res = new Vector3();
            return false;
        }
		
        res = ray.GetPoint(hit.distance);
        return true;
    }


    public void SetItemsActive(bool b)
    {
        foreach (Transform trans in this.transform)
        {
            trans.gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// Compares each item's world z with the root's. An enabled item with greater z than the root
    /// gets ApplyVisible(false), and a disabled item with smaller z gets ApplyVisible(true).
    /// </summary>
    public void ApplyVisible()
    {
        float blendDistance = 1;

        foreach (Transform item in this.transform)
        {
            var comp = item.GetComponent<PizzaScrollViewItem>();

            if (!comp)
            {
                continue;
            }

            if (comp.enabled)
            {
                float dist = this.transform.position.z - item.position.z;
                if (dist < 0)
                {
                    comp.ApplyVisible(false);
                }
                else if (dist < blendDistance)
                {
                }
                else
                {
                }
            }
            else
            {
                if (!comp.enabled)
                {
                    if (item.position.z < this.transform.position.z)
                    {
                        comp.ApplyVisible(true);
                        if (item.name == "main_bisai")
                        {
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
        ApplyVisible();
    }

	void LateUpdate () {
        if (pizzaStatus == PizzaStatus.Normal)
        {
            float t;
            // While released, any overshoot past the limits shrinks by 1.1 each frame: with
            // MaxAngle 60, a target of 80 becomes 78.18, then 76.53. While dragging it is halved
            // against each fresh input, so 80 becomes 70.
            if (dragStatus == ContinuousGesturePhase.None)
            {
                if (angle > MaxAngle)
                {
                    angle = MaxAngle + (angle - MaxAngle) / 1.1f;
                }
                else if (angle < MinAngle)
                {
                    angle = MinAngle - (MinAngle - angle) / 1.1f;
                }
				
                // Eases the displayed angle toward the target. The ref velocity carries over
                // between frames.
                t = Mathf.SmoothDampAngle(lastAngle, angle, ref omegaInert, postDragTime);
            }
            else
            {
                if (angle > MaxAngle)
                {
                    angle = MaxAngle + (angle - MaxAngle) / 2;
                }
                else if (angle < MinAngle)
                {
                    angle = MinAngle - (MinAngle - angle) / 2;
                }

                t = Mathf.SmoothDampAngle(lastAngle, angle, ref omega, draggingFollowTime);
            }

            this.transform.rotation = initRot * Quaternion.Euler(new Vector3(0, t, 0));
            // A release flings the target onward by the last step times postDragForceFactor. For
            // example, lastAngle 10, angle 14 and factor 5 give a target of 34. omegaInert
            // inherits the drag velocity, and the phase resets so this runs only once.
            if (dragStatus == ContinuousGesturePhase.Ended)
            {
                angle += (angle - lastAngle) * postDragForceFactor; //滚动阻尼摩擦
                dragStatus = ContinuousGesturePhase.None;
                omegaInert = omega;            //滚动摩擦惯性
            }


            lastAngle = t;
        }
        else if (pizzaStatus == PizzaStatus.Emerging)
        {
            float t = Mathf.SmoothDampAngle(lastAngle, angle, ref omega, emergeTime);
            this.transform.rotation = initRot * Quaternion.Euler(new Vector3(0, t, 0));
            lastAngle = t;
            // Once within eps of centerAngle the fan switches to Normal, where angle already
            // equals centerAngle.
            if (Mathf.Abs(lastAngle - centerAngle) < eps)
            {
                pizzaStatus = PizzaStatus.Normal;
            }
        }
        else if (pizzaStatus == PizzaStatus.Disappearing)
        {
            float t = Mathf.SmoothDampAngle(lastAngle, angle, ref omega, disappearTime);
            this.transform.rotation = initRot * Quaternion.Euler(new Vector3(0, t, 0));
            lastAngle = t;
        }

        // Keeps lastAngle in [-180, 180], so 190 becomes -170. SmoothDampAngle handles the
        // wraparound.
        if (lastAngle > 180)
        {
            lastAngle -= 360;
        }
        else if (lastAngle < -180)
        {
            lastAngle += 360;
        }
    }

    public void Emerge(RollDir dir)
    {
        int sgn = (dir == RollDir.Left) ? -1 : 1;
        // Starts turned to ±150° (Left is -150) and aims at centerAngle. An omega of -1000 seeds
        // the damping with a starting velocity.
        this.transform.rotation = initRot * Quaternion.Euler(new Vector3(0, EMERGE_DISAPPER_ANGLE * sgn, 0));
        lastAngle = EMERGE_DISAPPER_ANGLE * sgn;
        angle = centerAngle;
        omega = -1000;
        pizzaStatus = PizzaStatus.Emerging;
		
        Debug.Log("emerge set lastAngle " + lastAngle);
		
        SetItemsActive(true);
        ApplyVisible();
		
        SetInteractActive(true);
        ResetItemsRot();        
    }

    public void Disapper(RollDir dir)
    {
        int sgn = (dir == RollDir.Left) ? -1 : 1;
        // Only sets the target and state; LateUpdate performs the roll.
        angle = EMERGE_DISAPPER_ANGLE * sgn;
        pizzaStatus = PizzaStatus.Disappearing;
    }

    public void SetInteractActive(bool b)
    {
        foreach (Transform trans in this.transform)
        {
            var comp = trans.GetComponent<PizzaScrollViewItem>();
            if (!comp)
            {
                continue;
            }
            // Interaction flag is the inverse of the argument.
            comp.InteractDisabled = !b;
        }

    }

    public void ResetItemsRot()
    {
        foreach (Transform trans in this.transform)
        {
            var comp = trans.GetComponent<PizzaScrollViewItem>();
            if (!comp)
            {
                continue;
            }
            comp.ResetRot();
        }
    }

    public void setDragStatus(ContinuousGesturePhase st, float speed)
    {
        // Started and Ended phases are read by RotateTo and LateUpdate, and LateUpdate resets
        // Ended to None.
        dragStatus = st;
    }

    public void RotateTo(Vector2 screenPos, Vector3 initVec)
    {
        // Drags are ignored while rolling in or out.
        if (pizzaStatus == PizzaStatus.Emerging || pizzaStatus == PizzaStatus.Disappearing)
        {
            return;
        }
        Vector3 hitPoint;
        if (!GetWorldPos(screenPos, out hitPoint))
        {
            Debug.Log("Miss!!");
            return;
        }
        

        Vector3 outVec = hitPoint - this.transform.position;
        // Vector3.Angle is unsigned (0 to 180), so the y sign of the cross product below gives the
        // direction. The result is an absolute angle from initVec, not a per-frame delta.
        angle = Vector3.Angle(outVec, initVec);

        if (dragStatus == ContinuousGesturePhase.Started)
        {
            Debug.Log("raw angle " + angle + " hitPoint " + hitPoint);
        }

        if (Vector3.Cross(outVec, initVec).y < 0)
        {
            angle = -angle;
        }
    }

    public void startRollDisapear()
    {
    }
}
