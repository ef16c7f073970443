/*
 * Builds a per-angle amplitude curve from a stored take and scales later vectors so that each
 * angle reaches the strongest angle's level. Vectors are split by whether the CTP index Ctp[0] is
 * even or odd, and within each group by angle Ctp[1]. Each angle keeps the integer mean of its
 * vectors' peak-to-peak values. Correct multiplies samples by the group's highest mean divided by
 * that angle's mean, and Data exports the even group for plotting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AcousticInspectionDataTypes;

namespace MathildaCrossHatchGUI.Controllers
{
    public class CorrectionCurve
    {
        /// <summary>
        /// Highest per-angle mean in each parity group; Correct scales every angle toward it.
        /// </summary>
        int _evenLevel;
        int _oddLevel;
        /// <summary>
        /// Per-angle sums keyed by Ctp[1], which become means after the division at the end of the
        /// constructor.
        /// </summary>
        Dictionary<int, int> _evenLevels = new Dictionary<int, int>();
        Dictionary<int, int> _evenCounts = new Dictionary<int, int>();
        Dictionary<int, int> _oddLevels = new Dictionary<int, int>();
        Dictionary<int, int> _oddCounts = new Dictionary<int, int>();
        public CorrectionCurve(AcousticInspectionData data)
        {
            foreach (A1560V01AcousticInspectionVector vector in data)
            {
                if (vector != null)
                {
                    var ctpTheta = vector.Ctp[1];

                    var ctpIndex = vector.Ctp[0];
                    var curvePoints = (ctpIndex % 2 == 0) ? _evenLevels : _oddLevels;
                    var counts = (ctpIndex % 2 == 0) ? _evenCounts : _oddCounts;

                    // Peak-to-peak over the whole vector: samples ranging from -200 to 300 give
                    // 500. An empty vector makes Max throw.
                    var value = ProcessingController.MaxAmplitudeValue(vector, 0, vector.Count - 1);
                    if (counts.ContainsKey(ctpTheta))
                    {
                        // Summed here; divided by the count below for the integer mean.
                        counts[ctpTheta] += 1;
                        curvePoints[ctpTheta] += value;
                    }
                    else
                    {
                        counts[ctpTheta] = 1;
                        curvePoints[ctpTheta] = value;
                    }
                }
            }
            // Keys are copied first because assigning through the indexer while enumerating the
            // dictionary can invalidate the enumeration. For example, two vectors at one angle
            // with 400 and 601 sum to 1001, which divides to 500.
            foreach (var ctpTheta in _evenCounts.Keys.ToList())
            {
                _evenLevels[ctpTheta] /= _evenCounts[ctpTheta];
            }
            foreach (var ctpTheta in _oddCounts.Keys.ToList())
            {
                _oddLevels[ctpTheta] /= _oddCounts[ctpTheta];
            }
            // Aggregate without a seed throws on an empty dictionary, so a take must contain both
            // even and odd CTP indexes. On ties the earlier entry wins.
            _evenLevel = _evenLevels.Aggregate((l, r) => l.Value > r.Value ? l : r).Value;
            _oddLevel = _oddLevels.Aggregate((l, r) => l.Value > r.Value ? l : r).Value;
        }

        public void Correct(AcousticInspectionVector vector)
        {
            int ctpTheta;
            int ctpIndex;
            // Vectors of any other type carry no CTP and are left unchanged.
            var typedVector = vector as A1560V01AcousticInspectionVector;
            if (typedVector != null)
            {
                ctpTheta = typedVector.Ctp[1];
                ctpIndex = typedVector.Ctp[0];
            }
            else
            {
                return;
            }
            // The even or odd group is chosen by CTP index, exactly as in the constructor.
            var curve = ctpIndex % 2 == 0 ? _evenLevels : _oddLevels;
            var level = ctpIndex % 2 == 0 ? _evenLevel : _oddLevel;

            for (var i = 0; i < vector.Count; ++i)
            {
                // Throws if this angle was not in the take, or if its level is zero. For example,
                // level 1000 with curve 500 doubles each sample; the result is held to the short
                // range.
                int val = (vector[i] * level) / curve[ctpTheta];
                vector[i] = (short) Math.Max(Math.Min(val, short.MaxValue), short.MinValue);
            }
        }

        /// <summary>
        /// Changes every vector of the batch in place.
        /// </summary>
        public void Correct(AcousticInspectionData vectors)
        {
            for (var i = 0; i < vectors.Count; ++i)
            {
                Correct(vectors[i]);
            }
        }

        /// <summary>
        /// Exports only the even group, as one single-sample vector per angle with Ctp {0, angle,
        /// 0}, so DrawBscan plots the mean against the angle. Means above short.MaxValue are
        /// capped.
        /// </summary>
        public AcousticInspectionData Data
        {
            get
            {
                var data = new AcousticInspectionData(_evenLevels.Count);
                foreach (var curvePoint in _evenLevels)
                {
                    var typedVector = new A1560V01AcousticInspectionVector();
                    typedVector.Ctp = new int[3] { 0, curvePoint.Key, 0 };
                    typedVector.Add((short) Math.Min(curvePoint.Value, short.MaxValue));
                    data.Add(typedVector);
                }
                return data;
            }
        }
    }
}
