/*
 * On each enable, sets the assigned RectTransform's anchored Y to 240 and keeps its X.
 */
using UnityEngine;

public class ShowLogoPorFour : MonoBehaviour {
	public RectTransform DoctorCat;

    void OnEnable()
	{
		Vector2 vv = DoctorCat.anchoredPosition;
		vv.y = 240;
		DoctorCat.anchoredPosition = vv;
	}
}
