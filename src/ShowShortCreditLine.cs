using UnityEngine;
using UnityEngine.UI;

public class ShowShortCreditLine : MonoBehaviour {

	void Awake () {
		CheckToSetText();
	}
	
	void Update () {
		CheckToSetText();
	}
	
	private void CheckToSetText()
	{
		if (gameObject.GetComponent<Text>() != null && gameObject.GetComponent<Text>().text.Length == 0)
		{
			// 50/50 chance to go for this combo (or the inverted one, below):
			if (Random.value < 0.5f) 
			{
				gameObject.GetComponent<Text>().text = "By Alex Miller & Sam Carter";
			}
			else
			{
				gameObject.GetComponent<Text>().text = "By Sam Carter & Alex Miller";
			}
		}
	}
}
