/*
 * Tracks a stepped Scrollbar as an integer step and moves it one step per mouse-wheel notch.
 * sliderValue holds the 0–1 position. currentStep rounds it to a step and caches the result.
 * UpButton and DownButton move from that cached step, so they use the value from the last read of
 * currentStep.
 */
using UnityEngine;
using UnityEngine.UI;

public class ADVScrollState : MonoBehaviour{
	public Scrollbar m_sBar; /* Unity上でつないでいるためnull参照はありえない */

	private float m_sliderValue;

	private int m_currentStep = 0;

	public float sliderValue{
		get{
			return m_sliderValue;
		}
		set{
			m_sliderValue=value;
		}
	}

	public float scrollValue{
		get{
			return m_sBar.value;
		}
		set{
			m_sBar.value=value;
		}
	}

	/// <summary>
	/// Rounds (numberOfSteps - 1) × sliderValue to the nearest step: with 5 steps, 0.6 gives 2.4 →
	/// 2 and 0.65 gives 2.6 → 3; values within ±0.00001 count as 0.
	/// </summary>
	public int currentStep{
		get{
			float sliderValue = this.sliderValue;
			float tmpNum;
			if (sliderValue <= 0.00001f && sliderValue >= -0.00001f) {
				tmpNum = 0f;
			} else {
				tmpNum = (m_sBar.numberOfSteps - 1) * sliderValue;
			}

			if ((tmpNum - (int)tmpNum) < 0.5f) {
				m_currentStep = (int)tmpNum;
			} else {
				m_currentStep = (int)tmpNum + 1;
			}
			return m_currentStep;
		}
	}

	public void UpButton(){

		if (m_currentStep <= 0) {
			return;
		}

		sliderValue = (float)(m_currentStep-1) / (m_sBar.numberOfSteps-1);
		m_sBar.value = (float)(m_currentStep-1) / (m_sBar.numberOfSteps-1);
	}

	public void DownButton(){
		
		if (m_currentStep >= (m_sBar.numberOfSteps - 1)) {
			return;
		}

		sliderValue = (float)(m_currentStep+1) / (m_sBar.numberOfSteps-1);
		m_sBar.value = (float)(m_currentStep+1) / (m_sBar.numberOfSteps-1);
	}

	public int GetNumberOfSteps(){
		return m_sBar.numberOfSteps;
	}

	public void SetNumberOfSteps(int numOfList, int displayLimit){
		// One step per possible top position: 10 items with 4 visible give 7 steps.
		m_sBar.numberOfSteps = numOfList - displayLimit +1;
	}

	void Update(){
		// Wheel up moves toward step 0, wheel down toward the last step.
		if (Input.GetAxis("Mouse ScrollWheel") > 0) {
			UpButton();
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0) {
			DownButton();
		}
	}
}
