/*
 * Makes each visible character of a TextMeshPro text bob vertically on its own sine wave, in play
 * and edit mode. Per-character phase, speed and amplitude factors come from random arrays seeded
 * with the object's instance ID, so a given object repeats the same pattern. Each frame, Update
 * regenerates the mesh, shifts every glyph's four vertices and pushes the mesh to the canvas
 * renderer.
 */
using UnityEngine;
using TMPro;

namespace UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(TMP_Text))]
    public class TMPFloatWarp : MonoBehaviour
    {
        public float amplitude = 10f;
        public float frequency = 1f;
        
        public float randomAmplitude = 0.5f;
        public float randomSpeed = 0.5f;
        public float randomPhase = 2f;

        private TMP_Text _text;
        private float[] _phaseOffsets;
        private float[] _speedOffsets;
        private float[] _amplitudeOffsets;

        void Awake()
        {
            _text = GetComponent<TMP_Text>();
            InitRandom();
        }

        void InitRandom()
        {
            // If the count is zero here, the arrays are empty, and Update rebuilds them once
            // characters appear.
            int characterCount = _text.textInfo.characterCount;
            _phaseOffsets = new float[characterCount];
            _speedOffsets = new float[characterCount];
            _amplitudeOffsets = new float[characterCount];
            Random.InitState(gameObject.GetInstanceID());
            for (int i = 0; i < characterCount; i++)
            {
                _phaseOffsets[i] = Random.Range(0f, randomPhase);
                _speedOffsets[i] = Random.Range(1f - randomSpeed, 1f + randomSpeed);
                _amplitudeOffsets[i] = Random.Range(1f - randomAmplitude, 1f + randomAmplitude);
            }
        }

        void Update()
        {
            // Regenerates undistorted vertices, so offsets from the previous frame do not build
            // up.
            _text.ForceMeshUpdate(false, false);
            int characterCount = _text.textInfo.characterCount;
            
            if (_phaseOffsets == null || _phaseOffsets.Length < characterCount)
            {
                InitRandom();
            }

            Mesh textMesh = _text.mesh;
            Vector3[] vertices = textMesh.vertices;

            for (int i = 0; i < characterCount; i++)
            {
                var charInfo = _text.textInfo.characterInfo[i];
                if (!charInfo.isVisible) continue;

                int vertexIndex = charInfo.vertexIndex;
                // Skips characters whose quad lies outside the vertex array.
                if (vertexIndex + 3 >= vertices.Length || _phaseOffsets == null) continue;

                // Example: amplitude 10 with an amplitude factor of 1.2 gives a peak shift of 12
                // units.
                float offsetY = Mathf.Sin(Time.time * frequency * _speedOffsets[i] + _phaseOffsets[i]) * amplitude * _amplitudeOffsets[i];
                Vector3 offset = new Vector3(0, offsetY, 0);

                vertices[vertexIndex] += offset;
                vertices[vertexIndex + 1] += offset;
                vertices[vertexIndex + 2] += offset;
                vertices[vertexIndex + 3] += offset;
            }

            textMesh.vertices = vertices;
            _text.canvasRenderer.SetMesh(textMesh);
        }
    }
}
