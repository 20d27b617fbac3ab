/*
 * Keeps a stack of open dialogs on one foreground canvas; the manager creates itself on first
 * access and survives scene loads. ShowDialog places a top-priority dialog above ordinary ones,
 * and list position sets sorting order. A full-screen dialog hides the canvases beneath it down to
 * the next full-screen one once it shows, and re-enables them when it starts dismissing. Escape
 * dismisses the top dialog if that dialog allows it, or asks to quit when none is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DialogManager : MonoBehaviour
{
  private static DialogManager _instance;

  /// <summary>
  /// The ForegroundCanvas child is built before AddComponent because AddComponent runs Awake at
  /// once, and Init finds that child by name.
  /// </summary>
  public static DialogManager Instance
  {
    get
    {
      if (_instance == null)
      {
        GameObject go = new GameObject("DialogManager");
        GameObject goFgCanvas = new GameObject("ForegroundCanvas");

        goFgCanvas.transform.SetParent(go.transform);

        goFgCanvas.AddComponent<Canvas>();
        goFgCanvas.AddComponent<CanvasScaler>();
        goFgCanvas.AddComponent<GraphicRaycaster>();

        _instance = go.AddComponent<DialogManager>();
        DontDestroyOnLoad(_instance);
      }
      return _instance;
    }
  }

  [SerializeField]
  private Canvas _foregroundCanvas;

  private List<DialogController> _dialogList = new List<DialogController>();

  public List<DialogController> dialogs
  {
    get
    {
      return _dialogList;
    }
  }

  public event DialogController.OnDialogEvent onDialogEvent;

  public int currentDialogCount
  {
    get
    {
      return _dialogList.Count;
    }
  }

  void Awake()
  {
    Init();
  }

  void OnDestroy()
  {
    // Clearing the field makes the next access build a new manager.
    _instance = null;
  }

  private void Init()
  {
    GameObject foregroundCanvasGO = transform.Find("ForegroundCanvas").gameObject;
    CanvasScaler scaler = foregroundCanvasGO.GetComponent<CanvasScaler>();
    scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
    scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
    scaler.referenceResolution = new Vector2(1080, 1920);
    scaler.referencePixelsPerUnit = 100;
    _foregroundCanvas = foregroundCanvasGO.GetComponent<Canvas>();
    _foregroundCanvas.renderMode = RenderMode.ScreenSpaceCamera;
    // Camera.main is read once, here in Awake.
    _foregroundCanvas.worldCamera = Camera.main;
    _foregroundCanvas.sortingLayerID = SortingLayer.NameToID("Dialogs");
  }

  void Update()
  {
    // With dialogs open, only a backCancelable top dialog reacts. Otherwise a quit confirmation
    // appears, and QUIT exits directly only when no exit ad is shown.
    if (Input.GetKeyUp(KeyCode.Escape))
    {
      if (currentDialogCount > 0)
      {
        DialogController top = GetTopDialog();
        if (top.backCancelable)
        {
          top.Dismiss();
        }
      }
      else
      {
        DialogTwoButtonsController.Show("DO YOU REALLY WANT TO QUIT?",
          "QUIT", DialogTwoButtonsController.ButtonColor.GREEN,
          "PLAY MORE", DialogTwoButtonsController.ButtonColor.YELLOW,
          (a) =>
          {
            if (!AdManager.GetInstance().ShowAdIfCan(AdManager.AdEntry.FullScreenExitApp))
            {
              Application.Quit();
            }
          }, null);
      }
    }
  }

  public GameObject LoadDialog(string res)
  {
    return Resources.Load<GameObject>("Prefabs/Dialogs/" + res);
  }

  /// <summary>
  /// Expects at least one open dialog; an empty list throws.
  /// </summary>
  public DialogController GetTopDialog()
  {
    return _dialogList[_dialogList.Count - 1];
  }

  public DialogController ShowDialog(GameObject prefab)
  {
    GameObject instance = Instantiate(prefab, _foregroundCanvas.transform);

    DialogController controller = instance.GetComponent<DialogController>();
    // register events
    controller.onDialogEvent += OnDialogEvent;

    Canvas controllerCanvas = controller.GetComponent<Canvas>();

    // A top-priority dialog always goes last. An ordinary one goes just below a top-priority top
    // dialog, otherwise last. Example: [A, P] with P top-priority plus a new B gives [A, B, P].
    if (controller.isTopPriority)
    {
      _dialogList.Add(controller);
    }
    else if (_dialogList.Count > 0)
    {
      DialogController top = _dialogList[_dialogList.Count - 1];
      if (top.isTopPriority)
      {
        _dialogList.Insert(_dialogList.Count - 1, controller);
      }
      else
      {
        _dialogList.Add(controller);
      }
    }
    else
    {
      _dialogList.Add(controller);
    }

    // Re-sorted after each insert, so an inserted dialog pushes the ones above it up.
    SortDialogs();

    return controller;
  }

  private void SortDialogs()
  {
    for (int i = 0; i < _dialogList.Count; ++i)
    {
      // Sorting order is index times 100: 0, 100, 200.
      _dialogList[i].GetComponent<Canvas>().sortingOrder = i * 100;
    }
  }

  public void CloseAll()
  {
    // A copy is iterated because dismissing can remove entries from the list.
    DialogController[] dialogsCopy = new DialogController[_dialogList.Count];
    _dialogList.CopyTo(dialogsCopy);
    foreach (var dialog in dialogsCopy)
    {
      dialog.Dismiss();
    }
  }

  public void OnClickClose()
  {
    DialogController top = GetTopDialog();
    if (top != null)
    {
      top.OnClickClose();
    }
  }

  /// <summary>
  /// The manager's own bookkeeping runs first, then every event is forwarded to subscribers.
  /// </summary>
  private void OnDialogEvent(DialogController sender, DialogController.EventType etype)
  {
    print("on dialog event = " + sender.GetType() + "   " + etype);
    switch (etype)
    {
      case DialogController.EventType.AnimateShowStart:
        break;
      case DialogController.EventType.AnimateShowFinish:
        OnAnimateShowFinish(sender);
        break;
      case DialogController.EventType.AnimateDismissStart:
        OnAnimateDismissStart(sender);
        break;
      case DialogController.EventType.AnimateDismissFinish:
        // Finishing the dismiss destroys the object; the list entry is removed when the OnDestroy
        // event arrives.
        Destroy(sender.gameObject);
        break;
      case DialogController.EventType.OnDestroy:
        OnDestroyDialog(sender);
        break;
    }

    if (onDialogEvent != null)
    {
      onDialogEvent(sender, etype);
    }
  }

  private void OnAnimateShowFinish(DialogController dialog)
  {
    if (_dialogList.Count > 0)
    {
      // Only a full-screen dialog that finished showing on top hides the layers; one inserted beneath a
      // top-priority dialog leaves them as they are.
      if (_dialogList[_dialogList.Count - 1] == dialog && dialog.isFullScreen)
      {
        // Hides the other dialogs from the top down, including the first full-screen one found,
        // then stops because that one already covers the rest.
        for (int i = _dialogList.Count - 1; i >= 0; --i)
        {
          if (_dialogList[i] != dialog)
          {
            Canvas canvas = _dialogList[i].GetComponent<Canvas>();
            if (canvas != null)
            {
              canvas.enabled = false;
            }
            if (_dialogList[i].isFullScreen)
            {
              break;
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Walks from the top, skipping the dismissing dialog, and re-enables canvases down to and
  /// including the next full-screen dialog.
  /// </summary>
  private void OnAnimateDismissStart(DialogController dialog)
  {
    if (dialog.isFullScreen)
    {
      for (int i = _dialogList.Count - 1; i >= 0; --i)
      {
        if (dialog != _dialogList[i])
        {
          Canvas canvas = _dialogList[i].GetComponent<Canvas>();
          if (canvas != null)
          {
            canvas.enabled = true;
          }
          if (_dialogList[i].isFullScreen)
          {
            break;
          }
        }
      }
    }
  }

  private void OnDestroyDialog(DialogController dialog)
  {
    Destroy(dialog.gameObject);
    _dialogList.Remove(dialog);
  }
}
