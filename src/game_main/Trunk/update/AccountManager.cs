/*
 * Keeps the player id in one encoded file under GlobalData.LOCAL_FILE_PATH. GetUser loads the id
 * into GlobalData.playerId, or sets 0 when there is no file. CreateUser and InheritingUser are
 * coroutines that get or verify an id from the server, then write its encoded 8 bytes and set
 * playerId. DeleteUserFile removes the file.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections;

//アカウント作成を管理するクラス(一台の端末にプレイヤー1人分)
public static class AccountManager
{
    /// <summary>
    /// Joined to LOCAL_FILE_PATH by plain concatenation, so that path must end with a separator.
    /// </summary>
    private const string user_account_path = "p2vD";

    //ユーザー探索
    public static void GetUser ()
    {
        //ファイルパスがないまたはファイルがない場合faseになる
        if (Directory.Exists (GlobalData.LOCAL_FILE_PATH) && File.Exists (GlobalData.LOCAL_FILE_PATH + user_account_path)) {
            //ファイルからバイト配列に変換
            byte[] buffer = File.ReadAllBytes (GlobalData.LOCAL_FILE_PATH + user_account_path);
            //バイト配列の値をコードに絡めて元に戻す
            code.Decode (buffer, buffer.Length);
            //バイト配列をプレイヤーIDに変換
            GlobalData.playerId = System.BitConverter.ToUInt64 (buffer, 0);
        } else {
            // A playerId of 0 stands for "no local account".
            GlobalData.playerId = 0;
        }
    }

    //ユーザー作成
    public static IEnumerator CreateUser (string name)
    {
        //ディレクトリがない場合、作成しにいく
        if (!Directory.Exists (GlobalData.LOCAL_FILE_PATH)) {
            Directory.CreateDirectory (GlobalData.LOCAL_FILE_PATH);
        }
        //アカウント作成通信開始
        IEnumerator async = ServerData.CreateAccount (name);
        // After the server coroutine ends, async.Current holds its last yielded value. Anything
        // but a ulong leaves the file and playerId untouched.
        yield return async;
        //プレイヤーIDを作成してくる
        if (async.Current is ulong) {
            //プレイヤーIDを格納
            ulong playerId = (ulong)async.Current;

            //プレイヤーIDをバイト配列に変換
            byte[] buffer = BitConverter.GetBytes (playerId);
            //バイト配列をコードに絡める
            code.Encode (buffer, buffer.Length);
            //ファイルが作成されバイト配列が保存される
            File.WriteAllBytes (GlobalData.LOCAL_FILE_PATH + user_account_path, buffer);
            //Global内にもIDを保存
            GlobalData.playerId = playerId;
        }
    }

    //ユーザー消去
    public static void DeleteUserFile ()
    {
        if (File.Exists (GlobalData.LOCAL_FILE_PATH + user_account_path)) {
            File.Delete (GlobalData.LOCAL_FILE_PATH + user_account_path);
        }
    }

    //アカウント引き継ぎ
    public static IEnumerator InheritingUser (ulong id, string codeStr)
    {
        if (!Directory.Exists (GlobalData.LOCAL_FILE_PATH)) {
            Directory.CreateDirectory (GlobalData.LOCAL_FILE_PATH);
        }
        ulong preId = GlobalData.playerId;
        // The id is switched before the check and restored from preId on every failure path, so
        // the new id is kept only when the check yields true.
        GlobalData.playerId = id;
        IEnumerator async = ServerData.SendInheritingCodeCheck (codeStr);
        yield return async;
        //引き継ぎコードの確認結果
        if (async.Current is bool) {
            //確認成功
            if ((bool)async.Current == true) {
                byte[] buffer = BitConverter.GetBytes (id);
                //バイト配列をコードに絡める
                code.Encode (buffer, buffer.Length);
                //ファイルが作成されバイト配列が保存される
                File.WriteAllBytes (GlobalData.LOCAL_FILE_PATH + user_account_path, buffer);
                // The outcome is yielded as the last value, so callers read it from Current, just
                // as this method reads its own server call.
                yield return true;
            } else {
                GlobalData.playerId = preId;
                yield return false;
            }

        } else {
            GlobalData.playerId = preId;
            yield return false;
        }
    }
}
