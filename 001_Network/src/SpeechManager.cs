/*
 * Runs one speech recognition session at a time on top of SpeechKit's static events. Begin creates
 * a Recognizer and asks for permission. The answer either starts recognition, or reports failure
 * and shows a dialog. Recording, processing and result events then update the current Recognizer's
 * Status, pass the text or error to its callbacks and call Remove on it. Events that arrive while
 * no Recognizer is current are ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("Scripts/Managers/SpeechManager")]
public class SpeechManager : MonoBehaviour {
    public static SpeechManager instance;
    private Recognizer m_Current;

    /// <summary>
    /// While a session is current, this returns null and starts nothing.
    /// </summary>
    public Recognizer Begin(Action<string> _Success, Action<string> _Failed = null) {
        if (m_Current != null) {
            return null; //Already started
        }
        return InitRecognizer(_Success, _Failed);
    }

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        instance = null;
    }


    /// <summary>
    /// Handlers are added in OnEnable and removed in OnDisable, so re-enabling the object
    /// subscribes them again.
    /// </summary>
    void OnEnable() {
        SpeechKit.BeginRecording += SpeechKit_BeginRecording;
        SpeechKit.FinishRecording += SpeechKit_FinishRecording;
        SpeechKit.SuccessRecognize += SpeechKit_SuccessRecognize;
        SpeechKit.FailedRecognize += SpeechKit_FailedRecognize;
        SpeechKit.PermissionResponse += SpeechKit_PermissionResponse;
    }

    void OnDisable() {
        SpeechKit.BeginRecording -= SpeechKit_BeginRecording;
        SpeechKit.FinishRecording -= SpeechKit_FinishRecording;
        SpeechKit.SuccessRecognize -= SpeechKit_SuccessRecognize;
        SpeechKit.FailedRecognize -= SpeechKit_FailedRecognize;
        SpeechKit.PermissionResponse -= SpeechKit_PermissionResponse;
    }

    /// <summary>
    /// Status follows the event order: Recording at start, Procissing once recording ends, and Idle
    /// on a result.
    /// </summary>
    private void SpeechKit_BeginRecording() {
        if (m_Current != null) {
            m_Current.Status = Recognizer.State.Recording;
        }
    }

    private void SpeechKit_FinishRecording() {
        if (m_Current != null) {
            m_Current.Status = Recognizer.State.Procissing;
        }
    }

    /// <summary>
    /// Status is set to Idle before the callback runs, so the callback sees the session as
    /// finished.
    /// </summary>
    private void SpeechKit_SuccessRecognize(string _Result) {
        if (m_Current != null) {
            m_Current.Status = Recognizer.State.Idle;
            if (m_Current.Success != null) {
                m_Current.Success(_Result);
            }
            m_Current.Remove();
        }
    }

    private void SpeechKit_FailedRecognize(string _Error) {
        if (m_Current != null) {
            m_Current.Status = Recognizer.State.Idle;
            if (m_Current.Failed != null) {
                m_Current.Failed(_Error);
            }
            m_Current.Remove();
        }
    }

    /// <summary>
    /// A denied request calls the failure callback with a fixed message before the Recognizer is
    /// removed.
    /// </summary>
    private void SpeechKit_PermissionResponse(bool _Granted) {
        if (m_Current == null) {
            return;
        }
        if (_Granted) {
            StartRecognize();
        } else {
            if (m_Current.Failed != null) {
                m_Current.Failed("Voice recognition permission denied");
            }
            m_Current.Remove();
            UIDialogText.Instantiate("VOICE_RECOGNITION_PERMISSION_DENIED", Language.Get("VOICE_RECOGNITION_PERMISSION_DENIED_TITLE"), Language.Get("VOICE_RECOGNITION_PERMISSION_DENIED_TEXT"), true);
        }
    }

    /// <summary>
    /// m_Current is set before permission is requested, so the PermissionResponse handler can find
    /// it.
    /// </summary>
    private Recognizer InitRecognizer(Action<string> _Success, Action<string> _Failed) {
        m_Current = Recognizer.Instantiate(_Success, _Failed);
        SpeechKit.requestPermission();
        return m_Current;
    }


    private void StartRecognize() {
        if (m_Current != null) {
            m_Current.StartRecognize();
        }
    }
}
