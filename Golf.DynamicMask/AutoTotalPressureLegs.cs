/*
 * Finds pressure blobs in a frame, tracks which blob is leg 1 and which is leg 2 across frames,
 * and reports each leg's pressure. GetFrameObjects builds connected objects column by column in
 * FindObjects, then drops small ones in CleanNoise. UpdateLegs matches these objects against the
 * leg masks kept from earlier frames in a static list, so its result depends on the frames seen
 * before. Calc divides each leg's fullPressure by Scale and writes the sum to both
 * AutoPressureTotal and PressureTotal.
 */
using Golf.Bl.Formula;
using Golf.Bl.Formula.Calculators;
using Golf.DynamicMask.Objects;
using Golf.Model;
using BrisaVo.Graph.Extensions;
using BrisaVo.SDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Golf.DynamicMask
{
    public class AutoTotalPressureLegs : IFormulaCalculator
    {
        private const double PSI_TO_POUND_FACTOR = 0.36;
        /// <summary>
        /// This field is static, so every instance shares one tracking state. It is emptied only by
        /// a frame with no objects, not by Reset.
        /// </summary>
        private static List<LegMask> _previousLegState = new List<LegMask>();

        public void Calc(FormulaCalcTarget target)
        {
            var frame = target.Frame;


            var list = GetFrameObjects(frame);

            var legsHolder = UpdateLegs(list);

            // A missing associated object counts as 0, so a one-leg frame reports that leg alone.
            double left = legsHolder.associatedObjectFirst?.fullPressure ?? 0;
            double right = legsHolder.associatedObjectSecond?.fullPressure ?? 0;

            left = left / frame.Scale;
            right = right / frame.Scale;
            target.FormulaFrame.AutoPressureTotal = right + left;
            target.FormulaFrame.PressureLeft = left;
            target.FormulaFrame.PressureTotal = right + left;
        }

        /// <summary>
        /// Returns the leg state for this frame and updates _previousLegState with the masks
        /// matched or created here. A frame with more than two objects leaves that state untouched.
        /// </summary>
        private LegsHolder UpdateLegs(List<FrameObject> objects)
        {            
            var result = LegsState.NoLegs;

            if (objects.Count == 0)
            {
                _previousLegState.Clear();
                return LegsHolder.Empty;
            }
            else if (objects.Count > 2)
            {
                return new LegsHolder(LegsState.TooManyObjects);
            }
            else if (objects.Count > 0 && _previousLegState.Count == 0)
            {
                // Objects seen after an empty state are numbered 1 and 2 in list order. result
                // stays NoLegs, so this frame reports no leg pressure.
                int legPosition = 1;
                foreach (var obj in objects)
                {
                    var item = new LegMask(obj, legPosition);
                    legPosition++;
                    _previousLegState.Add(item);
                }
            }

            else if (objects.Count <= 2)
            {
                // Each object takes over the first stored mask that Match accepts. That mask is
                // updated and removed from the pool, so two objects cannot claim the same mask.
                List<LegMask> legMaskList = new List<LegMask>();
                foreach (var obj in objects)
                {
                    LegMask mask = null;
                    foreach (var prev in _previousLegState)
                    {
                        if (prev.Match(obj))
                        {
                            mask = prev;
                            prev.Update(obj);
                            legMaskList.Add(prev);
                            break;
                        }
                    }

                    if (mask == null)
                    {
                        // An unmatched object gets the number not used by the first mask already
                        // in this frame's list: 1 if the list is empty or starts with 2, otherwise
                        // 2.
                        var newNumber = legMaskList.Count == 0 ? 1 : legMaskList[0]
                            .number == 1 ? 2 : 1;
                        legMaskList.Add(new LegMask(obj, newNumber));
                    }
                    else
                    {
                        _previousLegState.Remove(mask);
                    }
                }
                if (_previousLegState.Count > 0 && _previousLegState.Count + legMaskList.Count <= objects.Count)
                {
                    result = (LegsState)_previousLegState[0].number;
                    legMaskList.Add(_previousLegState[0]);
                }

                _previousLegState = legMaskList;

                // A single mask yields FirstLeg or SecondLeg from its number and fills only that
                // side's object and mask. Two masks fall through to TwoLegs.
                if (legMaskList.Count == 1 && result == LegsState.NoLegs)
                {
                    result = (LegsState) legMaskList[0].number;
                    switch (result)
                    {
                        case LegsState.FirstLeg :
                            return new LegsHolder(result){associatedObjectFirst = legMaskList[0].currentObject, legMask1 = legMaskList[0]};
                        case LegsState.SecondLeg:
                            return new LegsHolder(result){associatedObjectSecond = legMaskList[0].currentObject, legMask2 = legMaskList[0]};
                    }
                }
                else
                {
                    result = LegsState.TwoLegs;
                }
            }
            else
            {
                result = LegsState.TooManyObjects;
            }

            if (result != LegsState.TwoLegs)
                return new LegsHolder(result);
            else
            {
                // The index of mask number 1 in the new list also indexes objects, because each
                // object appended exactly one mask in order. first is the truncated percentage of
                // the total pressure: pressures 300 and 100 give 75 and 25.
                var firstLeg = _previousLegState.FindIndex(c => c.number == (int) LegsState.FirstLeg);
                int first = (int) (100f * objects[firstLeg].fullPressure / objects.Sum(o => o.fullPressure));
                return  new LegsHolder(result)
                {
                    first = first,
                    second = 100 - first,
                    associatedObjectFirst = objects[firstLeg],
                    associatedObjectSecond = objects.Find(o => o != objects[firstLeg]),
                    legMask1 = _previousLegState[firstLeg],
                    legMask2 = _previousLegState[firstLeg == 0 ? 1 : 0],
                };
            }
        }


        private List<FrameObject> GetFrameObjects(IDataFrame dataFrame)
        {
            // A null frame gives an empty list, which UpdateLegs treats as no legs and so clears
            // the stored state.
            if (dataFrame is null)
            {
                return new List<FrameObject>();
            }

            var objects = FindObjects(dataFrame);
            CleanNoise(objects);
            return objects;
        }

        private void CleanNoise(IList<FrameObject> objects)
        {
            // Objects with five or fewer points are dropped. Iterating backwards keeps RemoveAt
            // from skipping the item after each removal.
            for (int i = objects.Count - 1; i>=0; i--)
            {
                if(objects[i].points.Count <= 5)
                    objects.RemoveAt(i);
            }
        }

        /// <summary>
        /// Builds objects column by column. Each column's positive cells are cut into runs by
        /// AddToLine, and each run is merged into existing objects or starts a new one. Once
        /// objects exist, RightEdgeUpdate is called with the column index after each column.
        /// </summary>
        private List<FrameObject> FindObjects(IDataFrame dataFrame)
        {
            var frameVector = dataFrame.GetArray();
            var width = dataFrame.Width;
            var height = dataFrame.Height;

            var objects = new List<FrameObject>();

            for (var x = 0; x < width; x++)
            {
                var newFrameObject = new FrameObject();
                var lineFrameObjects = new List<FrameObject>();

                for (var y = 0; y < height; y++)
                {
                    var index = x + (y * width);

                    if (frameVector[index] > 0)
                    {
                        // When AddToLine rejects a cell, the current run is stored and a fresh run
                        // starts at that cell.
                        if (!newFrameObject.AddToLine(x, y, frameVector[index]))
                        {
                            lineFrameObjects.Add(newFrameObject);
                            newFrameObject = new FrameObject();
                            newFrameObject.AddToLine(x, y, frameVector[index]);
                        }
                    }
                }

                if (newFrameObject.Initialized)
                {
                    newFrameObject.CloseRange();
                    lineFrameObjects.Add(newFrameObject);
                }

                if (objects.Count == 0)
                {
                    objects.AddRange(lineFrameObjects);
                }
                else
                {
                    var newObjects = new List<FrameObject>();

                    foreach (var line in lineFrameObjects)
                    {
                        var mergeCandidate = new List<FrameObject>();
                        var merged = false;

                        foreach (var obj in objects)
                        {
                            // Every object whose TryMerge accepts the run is collected as a
                            // candidate.
                            merged = obj.TryMerge(line);
                            if (merged)
                            {
                                mergeCandidate.Add(obj);
                            }
                        }

                        // When one run joins several objects, consecutive candidates whose active
                        // edges match per SameEdges are fused into the first. That object is
                        // removed and re-added at the end of the list.
                        if (mergeCandidate.Count > 1)
                        {
                            var first = mergeCandidate.PopAt(0);
                            while (mergeCandidate.Count > 0)
                            {
                                var second = mergeCandidate.PopAt(0);

                                if (first.SameEdges(second.activeEdges))
                                {
                                    objects.Remove(first);
                                    objects.Remove(second);
                                    first.Merge(second);
                                    objects.Add(first);
                                }
                                else
                                    first = second;
                            }
                        }

                        // A run no object accepted becomes a new object once all runs of this
                        // column are handled.
                        if(!merged && !newObjects.Contains(line) && mergeCandidate.Count == 0)
                        {
                            newObjects.Add(line);
                        }
                    }
                    objects.AddRange(newObjects);
                    objects.ForEach(o =>
                    {
                        o.RightEdgeUpdate(x);
                    });
                }
            }
            // The runs of the last column become points too.
            objects.ForEach(o => o.RightEdgeUpdate(width));
            return objects;
        }
        
        public void Reset()
        {
        }
    }
}
