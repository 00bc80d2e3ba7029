/*
 * Lists the notes of a pending desktop update and offers download and close buttons. The content
 * is rebuilt when the panel is enabled and each time DesktopVersionCheck reports a finished check.
 * It shows anything only while the status is FinishedVersionPending. Text rows come from a pool:
 * ClearTexts moves every shown row into textsPool, and AddText reuses the first pooled row or
 * clones textPrefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using com.kleberswf.lib.core;

public class UIDesktopVersionUpdateScreen : MonoBehaviour {
    public TextMeshProUGUI textPrefab;
    public Transform textsParent;
    public List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> textsPool = new List<TextMeshProUGUI>();

    public UI_Stats_Element backgroundClose;
    public UI_Stats_Element btnDownload;
    public UI_Stats_Element btnLater;
    public Action onButtonClose;

    void Awake () {
        // The prefab is only a template, so it stays hidden. Clones start inactive and are
        // activated in AddText.
        textPrefab.gameObject.SetActive(false);
        backgroundClose.onClick += OnCloseAction;
        btnDownload.onClick += OpenDownloadURL;
        btnLater.onClick += OnCloseAction;
    }

    void OnCloseAction () {
        onButtonClose?.Invoke();
    }

    void OnEnable () {
        Singleton<DesktopVersionCheck>.Instance.onVersionCheckFinish -= UpdateContent;
        Singleton<DesktopVersionCheck>.Instance.onVersionCheckFinish += UpdateContent;
        UpdateContent();
    }

    void OnDisable () {
        Singleton<DesktopVersionCheck>.Instance.onVersionCheckFinish -= UpdateContent;
    }

    void OpenDownloadURL () {
        ControlSSS3.A.OpenURL(Singleton<DesktopVersionCheck>.Instance.data.url);
    }

    void UpdateContent () {
        ClearTexts();

        // Download stays hidden unless an update is pending and its URL is non-empty.
        btnDownload.gameObject.SetActive(false);

        if (Singleton<DesktopVersionCheck>.Instance.status != DesktopVersionCheck.Status.FinishedVersionPending)
            return;

        if (Singleton<DesktopVersionCheck>.Instance.data.descs != null) {
            foreach (var desc in Singleton<DesktopVersionCheck>.Instance.data.descs) {
                AddText(desc);
            }
        }

        btnDownload.gameObject.SetActive(Singleton<DesktopVersionCheck>.Instance.data.url != "");
    }

    void ClearTexts () {
        foreach (var text in texts) {
            text.gameObject.SetActive(false);
            text.text = "";
            textsPool.Add(text);
        }
        texts.Clear();
    }

    void AddText (DesktopVersionCheck.DescItem desc) {
        if (desc.text == "")
            return;

        TextMeshProUGUI t = null;
        if (textsPool.Count > 0) {
            t = textsPool[0];
            textsPool.RemoveAt(0);
        } else {
            t = Instantiate(textPrefab);
            t.transform.SetParent(textsParent, false);
        }
        // Moving each row last keeps rows in the order of descs, reused ones included.
        t.transform.SetAsLastSibling();
        t.gameObject.SetActive(true);
        texts.Add(t);

        var color = textPrefab.color;
        var size = textPrefab.fontSize;
        // Color and size change only when given and parseable, as in "#FF8800" or "14". Otherwise
        // the row keeps its current values.
        if (desc.color != "" && ColorUtility.TryParseHtmlString(desc.color, out color)) {
            t.color = color;
        }
        if (desc.size != "" && float.TryParse(desc.size, out size)) {
            t.fontSize = size;
        }
        // Alignment codes are l, r, c and j. Any other code leaves the alignment unchanged.
        if (desc.align != "") {
            if (desc.align == "l")
                t.alignment = TextAlignmentOptions.TopLeft;
            else if (desc.align == "r")
                t.alignment = TextAlignmentOptions.TopRight;
            else if (desc.align == "c")
                t.alignment = TextAlignmentOptions.Top;
            else if (desc.align == "j")
                t.alignment = TextAlignmentOptions.TopJustified;
        }
        t.text = desc.text;
    }
}
