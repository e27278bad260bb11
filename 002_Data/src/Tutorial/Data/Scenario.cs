/*
 * Tutorial scenario data. A Scenario holds scenes keyed by TutorialStates, and each scene holds an
 * ordered list of steps. Each step is read from one spreadsheet row, with its popup, target,
 * butler, indicator and camera settings taken from consecutive cells. The classes are Serializable
 * so Unity can store the built data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Model;

namespace Tutorial.Data
{
    [Serializable]
    public class Scenario
    {
        public List<Scene> scenes;

        public Scenario()
        {
            scenes = new List<Scene>();
        }

        /// <summary>
        /// Returns the first scene with this status and appends a new empty one if none exists, so
        /// repeated calls for one status return the same scene.
        /// </summary>
        public Scene GetOrCreateScene(TutorialStates status)
        {
            var scene = scenes.Find(s => s.status == status);
            if (scene == null) {
                scene = new Scene(status);
                this.scenes.Add(scene);
            }
            return scene;
        }
    }

    [Serializable]
    public class Scene
    {
        public string title;
        public TutorialStates status;
        public List<Step> steps;

        public Scene(TutorialStates status)
        {
            // The title defaults to the enum member name.
            this.title = status.ToString();
            this.status = status;
            this.steps = new List<Step>();
        }

        public static TutorialStates ParseTutorialStates(string str)
        {
            // A blank cell maps to None. Any other text must match a member name exactly, or
            // Enum.Parse throws ArgumentException.
            if (string.IsNullOrEmpty(str)) {
                return TutorialStates.None;
            }
            return (TutorialStates)Enum.Parse(typeof(TutorialStates), str);
        }
    }

    [Serializable]
    public class Step
    {
        public string topic;
        public bool nextOnComplete;
        public bool showPopup;
        public Popup popup;
        public Target target;
        public bool showFieldButler;
        public FieldButler fieldButler;
        public bool unlockTarget;
        public bool showIndicator;
        public Indicator.LabelType labelType;
        public bool cameraFocusForce;
        public Vector2 cameraOffset;
        public bool cameraFixZoom;
        public float cameraFixZoomSize;
        public string eventTag;

        /// <summary>
        /// Reads 26 cells left to right from the given cell, incrementing cell after each read. For
        /// example, starting at cell 2, topic comes from cell 2 and eventTag from cell 27.
        /// Inserting or moving a spreadsheet column shifts every field after it.
        /// </summary>
        public static Step ParseTutorialStep(SpreadsheetWorkbook book, int sheet, int row, int cell)
        {
            Step instance = new Step();
            instance.topic = book.GetString(sheet, row, cell++);
            instance.nextOnComplete = book.GetBool(sheet, row, cell++);
            instance.showPopup = book.GetBool(sheet, row, cell++);

            var popup = new Popup();
            popup.type = ParsePopupType(book.GetString(sheet, row, cell++));
            popup.animationType = ParsePopupAnimationType(book.GetString(sheet, row, cell++));
            popup.description = book.GetString(sheet, row, cell++);
            popup.asset = book.GetString(sheet, row, cell++);
            instance.popup = popup;

            var target = new Target();
            target.type = ParseTargetType(book.GetString(sheet, row, cell++));
            target.facility = ParseFacilityCategory(book.GetString(sheet, row, cell++));
            target.facilityIndex = book.GetInteger(sheet, row, cell++);
            // C# evaluates arguments left to right, so the first of the two integer cells goes to
            // the first GridUV argument.
            target.uv = new GridUV(book.GetInteger(sheet, row, cell++), book.GetInteger(sheet, row, cell++));
            instance.target = target;

            instance.showFieldButler = book.GetBool(sheet, row, cell++);
            var butler = new FieldButler();
            butler.message = book.GetString(sheet, row, cell++);
            butler.position = ParseButlerPosition(book.GetString(sheet, row, cell++));
            // The x offset is read from the earlier cell and y from the next, as arguments
            // evaluate in order.
            butler.offset = new Vector2(book.GetInteger(sheet, row, cell++), (float)book.GetInteger(sheet, row, cell++));
            instance.fieldButler = butler;

            instance.unlockTarget = book.GetBool(sheet, row, cell++);

            instance.showIndicator = book.GetBool(sheet, row, cell++);
            instance.labelType = ParseIndicatorLabelType(book.GetString(sheet, row, cell++));

            instance.cameraFocusForce = book.GetBool(sheet, row, cell++);
            instance.cameraOffset = new Vector2(book.GetInteger(sheet, row, cell++), (float)book.GetInteger(sheet, row, cell++));
            instance.cameraFixZoom = book.GetBool(sheet, row, cell++);
            instance.cameraFixZoomSize = book.GetFloat(sheet, row, cell++);

            instance.eventTag = book.GetString(sheet, row, cell++);

            return instance;
        }

        /// <summary>
        /// Each parser maps a blank cell to a fixed default: Butler here, then Loop, None, Board,
        /// Left and None. Non-blank text that names no member makes Enum.Parse throw.
        /// </summary>
        static Popup.Type ParsePopupType(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return Popup.Type.Butler;
            }
            return (Popup.Type)Enum.Parse(typeof(Popup.Type), str);
        }

        static Popup.AnimationType ParsePopupAnimationType(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return Popup.AnimationType.Loop;
            }
            return (Popup.AnimationType)Enum.Parse(typeof(Popup.AnimationType), str);
        }

        static Target.Type ParseTargetType(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return Target.Type.None;
            }
            return (Target.Type)Enum.Parse(typeof(Target.Type), str);
        }

        static FacilityCategory ParseFacilityCategory(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return FacilityCategory.Board;
            }
            return (FacilityCategory)Enum.Parse(typeof(FacilityCategory), str);
        }

        static FieldButler.ButlerPostion ParseButlerPosition(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return FieldButler.ButlerPostion.Left;
            }
            return (FieldButler.ButlerPostion)Enum.Parse(typeof(FieldButler.ButlerPostion), str);
        }

        static Indicator.LabelType ParseIndicatorLabelType(string str)
        {
            if (string.IsNullOrEmpty(str)) {
                return Indicator.LabelType.None;
            }
            return (Indicator.LabelType)Enum.Parse(typeof(Indicator.LabelType), str);
        }
    }
}
