using UnityEngine;

public class Camera_Ctrl : MonoBehaviour
{
    /*
     *변수 초기화
     */
    private Transform m_Transform;
    // 제자리
    private Vector3 m_vRestPos;
    private Quaternion m_qRestRot;
    // 흔들림
    private float m_fShakeTime;
    private float m_fShakeElapsed;
    private float m_fShakeSpeed;
    private float m_fShakeX;
    private float m_fShakeY;
    // 줌, 회전
    private float m_fZoomSpeed;
    private float m_fZoom;
    private float m_fRotateSpeed;
    private float m_fAngleY;

    void Start ()
    {
        m_Transform = transform;
        m_vRestPos = m_Transform.localPosition;
        m_qRestRot = m_Transform.rotation;
    }

    void Update ()
    {
        // The sway follows a sine of the elapsed time, so the sign of the speed picks the first
        // direction; once the time is over the offset is zero, back at rest.
        Vector3 vShake = Vector3.zero;
        if (m_fShakeElapsed < m_fShakeTime)
        {
            m_fShakeElapsed += Time.deltaTime;
            if (m_fShakeElapsed < m_fShakeTime)
            {
                float fSway = Mathf.Sin(m_fShakeElapsed * m_fShakeSpeed);
                vShake = new Vector3(fSway * m_fShakeX, fSway * m_fShakeY, 0);
            }
        }

        m_fZoom += Time.deltaTime * m_fZoomSpeed;
        m_fAngleY += Time.deltaTime * m_fRotateSpeed;

        m_Transform.localPosition = m_vRestPos + m_qRestRot * Vector3.forward * m_fZoom + vShake;
        m_Transform.rotation = m_qRestRot * Quaternion.Euler(new Vector3(0, m_fAngleY, 0));
    }

    // 흔들기
    public void Shake(float _fTime, float _fSpeed, float _fX, float _fY)
    {
        m_fShakeTime = _fTime;
        m_fShakeElapsed = 0;
        m_fShakeSpeed = _fSpeed;
        m_fShakeX = _fX;
        m_fShakeY = _fY;
    }

    // 앞으로 줌
    public void Zoom(float _fSpeed)                     {   m_fZoomSpeed = _fSpeed;     }
    // Y축 회전
    public void RotateY(float _fY)                      {   m_fRotateSpeed = _fY;       }

    // 제자리로
    public void Init_Rotation()
    {
        m_fZoomSpeed = m_fZoom = 0;
        m_fRotateSpeed = m_fAngleY = 0;
        m_Transform.localPosition = m_vRestPos;
        m_Transform.rotation = m_qRestRot;
    }
}
