/*
 * Fetches one localized string by table and key asynchronously and hands it to a callback when the
 * operation completes. On failure it logs an error and passes an empty string, so callers still
 * get a call.
 */
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class LocalizationCustom
{
    public static void GetString(string table, string key, Action<string> callback)
    {
        LocalizedString localizedString = new LocalizedString();

        localizedString.TableReference = table;
        localizedString.TableEntryReference = key;

        // The callback runs when the operation finishes, possibly frames later, so callers cannot
        // rely on the value being set when GetString returns.
        var op = localizedString.GetLocalizedStringAsync();
        op.Completed += (AsyncOperationHandle<string> handle) =>
        {
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                callback?.Invoke(handle.Result);
            }
            else
            {
                Debug.LogError("Error al obtener el texto localizado.");
                callback?.Invoke(string.Empty);
            }
        };
    }
}
