// Stand-in for UnityEngine.UI.Scrollbar: a position from 0 to 1, moved in steps when numberOfSteps is more than 1.
namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[SerializeField] float m_Value;
		[SerializeField] int m_NumberOfSteps;

		public int numberOfSteps { get { return m_NumberOfSteps; } set { m_NumberOfSteps = Mathf.Clamp(value, 0, 11); Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp01(input);
			if (m_NumberOfSteps > 1) v = (float)System.Math.Round(v * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
			m_Value = v;
		}
	}
}
