// Stand-in for the ProgressBar package's ProgressRadialBehaviour: a radial (ring) progress bar.
// Nothing is drawn; it keeps the value the game gives it.
using UnityEngine;

namespace ProgressBar
{
    public class ProgressRadialBehaviour : MonoBehaviour
    {
        [SerializeField]
        protected float m_Value = 0.0f;

        /// <summary>
        /// How full the ring is, in percent (0 to 100).
        /// </summary>
        public float Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
    }
}
