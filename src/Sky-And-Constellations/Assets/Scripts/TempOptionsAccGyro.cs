/*
 * Panel that switches a CameraDeviceOrientation between accelerometer and gyroscope input and
 * toggles low-pass smoothing on its current input. Update rewrites the labels and the selected
 * state of each button every frame, so the text set in Awake lasts only until the first Update.
 */
using UnityEngine;
using TMPro;

public class TempOptionsAccGyro : MonoBehaviour {

    public UI_Stats_Element ButtonAcc;
    public UI_Stats_Element ButtonGyro;
    public UI_Stats_Element ButtonEnableSmooth;

    public TextMeshProUGUI ButtonAccText;
    public TextMeshProUGUI ButtonGyroText;

    public CameraDeviceOrientation deviceOrientation;


    void Awake() {
        ButtonAccText.text = SystemInfo.supportsAccelerometer ? "acc supported" : "acc not-supported";
        ButtonGyroText.text = SystemInfo.supportsGyroscope ? Input.gyro.attitude.eulerAngles.ToString() : "gyro not-supported";

        // Handlers are lambdas added once and never removed.
        ButtonAcc.onClick += () => {
            deviceOrientation.inputType = CameraDeviceOrientation.InputType.Accelerometer;
        };
        ButtonGyro.onClick += () => {
            deviceOrientation.inputType = CameraDeviceOrientation.InputType.Gyroscope;
        };
        // Only toggles when an input is active; otherwise the click does nothing.
        ButtonEnableSmooth.onClick += () => {
            if(deviceOrientation.inputCurrent != null)
                deviceOrientation.inputCurrent.enableLowPass = !deviceOrientation.inputCurrent.enableLowPass;
        };
    }


    void Update() {

        ButtonAccText.text = SystemInfo.supportsAccelerometer ? "acc ok": "acc not-supported";
        ButtonGyroText.text = SystemInfo.supportsGyroscope ? "gyro ok" : "gyro not-supported";

        // Button highlight follows the live input type, so changes made elsewhere also show.
        ButtonAcc.stats.sel.v = deviceOrientation.inputType == CameraDeviceOrientation.InputType.Accelerometer;
        ButtonGyro.stats.sel.v = deviceOrientation.inputType == CameraDeviceOrientation.InputType.Gyroscope;
        ButtonEnableSmooth.stats.sel.v = deviceOrientation.inputCurrent != null ? deviceOrientation.inputCurrent.enableLowPass : false;

    }


}
