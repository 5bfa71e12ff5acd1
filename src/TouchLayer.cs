/*
 * Turns pointer input on the map into camera moves: single-pointer drags pan an orthographic
 * camera within bounds chosen by map type, two-finger pinches zoom it, and taps are turned into
 * world points and broadcast as map clicks. Pointer down and up gate the per-frame pinch check in
 * Update, and a pinch sets a flag that blocks panning until the pointer is released. The map type,
 * which picks the bounds row, is refreshed from an update event.
 */
using System;
using System.Collections.Generic;
using GameMap;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchLayer : MonoBehaviour, IBeginDragHandler,
    IEndDragHandler, IDragHandler, IInitializePotentialDragHandler, IPointerClickHandler, IPointerDownHandler,
    IPointerUpHandler
{
    public float baseScale=1;

    /// <summary>
    /// Each row is centre X, half width X, centre Y, half height Y for one map type; row 0 allows X
    /// from 12 to 28 and Y from 5 to 9, row 1 allows X from 6.5 to 14.5 and Y from 6 to 7, and row
    /// 2 is four zeros.
    /// </summary>
    public static List<Single[]> cameraSize;

    private float durationThreshold = 0.2f;
    private Vector2 preP = new Vector2(0, 0);
    public static TouchLayer _intance = null;

    /// <summary>
    /// Returns the component set in Awake, or null before any instance has woken.
    /// </summary>
    public static TouchLayer GetIntane()
    {
        return _intance;
    }

    private int isforward;
    Vector2 oposition1, oposition2;


    public Camera mCamera;

    private static float DefaultScale = 7.2f;
    
    private Boolean _isPress;
    private Vector2 m_screenPos;
    Vector3 translate;

    public int MapType = 0;
    void Awake()
    {
        cameraSize = new List<float[]>();

        cameraSize.Add(new float[] {20,8,7,2});
        cameraSize.Add(new float[]{10.5f,4f,6.5f,.5f});
        cameraSize.Add(new float[4]);

        EventCenter.On(EventType.MAP_TYPE_UPDATE,onTypeUpdate);
        _intance = this;
    }

    void Start()
    {
        Input.multiTouchEnabled = true;
        translate = new Vector3(0, 0, 0);
    }

    private void onTypeUpdate()
    {
        MapType = (int) MapMain.GetIntance().mapType;
    }

    Vector2 tp1, tp2;
    bool bScaleMove=false;
    /// <summary>
    /// Returns true only when the two fingers are farther apart now than at the last sample; equal
    /// distances count as pinching in.
    /// </summary>
    bool isEnlarge(Vector2 oP1, Vector2 oP2, Vector2 nP1, Vector2 nP2)   //函数传入上一次触摸两点的位置与本次触摸两点的位置计算出用户的手势
    {         
        //通过两点坐标 计算出两点间距离
        float leng1 = Mathf.Sqrt((oP1.x - oP2.x) * (oP1.x - oP2.x) + (oP1.y - oP2.y) * (oP1.y - oP2.y));
        float leng2 = Mathf.Sqrt((nP1.x - nP2.x) * (nP1.x - nP2.x) + (nP1.y - nP2.y) * (nP1.y - nP2.y));
        if (leng1 < leng2)   //如果上次触摸两点距离小于本次触摸两点距离则视为放大手势
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    float timePressStarted;
    

  

    // Update is called once per frame
    void Update()
    {
        if (MapType==2)
        {
            return;
        }
        if (!_isPress)
        {
            return;
        }

        if (Input.touchCount ==2)
        {
            // The frame the second finger lands only records both positions as the baseline for
            // the next movement.
            if (Input.GetTouch(1).phase==TouchPhase.Began)
            {
                tp2 = Input.GetTouch(1).position;
                tp1 = Input.GetTouch(0).position;
                
                
               
                return;
            }
            if (Input.GetTouch(0).phase==TouchPhase.Moved||Input.GetTouch(1).phase==TouchPhase.Moved)
            {
                bScaleMove = true;
                Vector2 p1 = Input.GetTouch(0).position;            //前两行代码获取用户当前触摸的两手指位置            
                Vector2 p2 = Input.GetTouch(1).position;
                // Spreading the fingers lowers orthographicSize, which zooms in; each moved frame
                // steps by 0.1 however far the fingers travelled.
                if (isEnlarge(tp1,tp2,p1,p2))
                {
                    ScaleCamera(-.1f);
                }
                else
                {
                    ScaleCamera(.1f);
                }
                
                tp1 = p1;
                tp2 = p2;
                
            }
            
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Vector3 p = mCamera.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
        preP.x = p.x;
        preP.y = p.y;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (bScaleMove)
        {
            return;
        }
        // preP is not updated here: moving the camera by the negative world delta puts the grabbed
        // world point back under the finger, so the next event measures from the same anchor.
        // Example: the finger moves from world x 10 to 11, the camera shifts by -1, and that
        // screen point maps to 10 again.
        Vector3 now = mCamera.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
        float dx = now.x - preP.x;
        float dy = now.y - preP.y;

        translate.x = -dx;
        translate.y = -dy;

        float scale = mCamera.orthographicSize / DefaultScale;

        Single[] adjust = cameraSize[MapType];
        

        // A step is dropped on an axis when it points outward and the camera is already at or past
        // that edge of the row's range.
        if ((translate.x < 0 && mCamera.transform.position.x <= adjust[0] - adjust[1]) ||
            (translate.x > 0 && mCamera.transform.position.x >= adjust[0] + adjust[1]))
        {
            translate.x = 0;
        }

        if ((translate.y < 0 && mCamera.transform.position.y <= adjust[2] - adjust[3]) ||
            (translate.y > 0 && mCamera.transform.position.y >= adjust[2] + adjust[3]))
        {
            translate.y = 0;
        }

        mCamera.transform.Translate(translate);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _isPress = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        _isPress = false;
        bScaleMove = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.dragging)
        {
            return;
        }
        Vector3 p = mCamera.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition);
        EventCenter.Send(EventType.CLICK_MAP,p);
    }

    public void ResetCamera()
    {
        Single[] adjust = cameraSize[MapType];
        // Places the camera 2 units left of the row's centre X, at its centre Y, and at z -5.
        mCamera.transform.position = new Vector3(adjust[0]-2, adjust[2], -5);
    }

    public void ScaleCamera(float s)
    {
        float mScale = mCamera.orthographicSize + s;
        // Sizes outside 2.5 to 10 are rejected rather than clamped, so from 2.55 a step of -0.1
        // leaves the size unchanged.
        if (mScale < 2.5f||mScale>10f)
        {
            return;
        }

        mCamera.orthographicSize = mScale;

        // baseScale reports zoom relative to 7.2: a size of 3.6 gives 2.
        baseScale = DefaultScale / mCamera.orthographicSize;
        
        if (!_isPress)
        {
            bScaleMove = false;
        }
    }

    public void ResetCameraSize()
    {
        mCamera.orthographicSize = DefaultScale;
    }

    public float GetCameraScale()
    {
        return baseScale;
    }


    
}
