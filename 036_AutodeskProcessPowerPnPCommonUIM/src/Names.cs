// The size mapping dialog's name for the host environment settings (acedGetEnv/acedSetEnv): 073's CommonUIUtils.
global using CommonArxUtils = Autodesk.ProcessPower.PnPCommonUiUtils.CommonUIUtils;
