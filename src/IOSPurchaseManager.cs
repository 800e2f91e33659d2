using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;


    public class IOSPurchaseManager
    {
        public static void S910(string storeid, string receipt, Action<bool,string> callBack=null)
        {
            Debug.Log("S910 storeid:" + storeid);
            WWWForm form = new WWWForm();
            form.AddField("a", "s910");

            form.AddField("p", Game.Instance.pid);
            form.AddField("r", storeid);
            

            form.AddField("s", receipt);
            Debug.Log("S910 storeid 1");
            // The check code is the MD5 of the action name, player id and store id joined
            // together; the receipt is not part of it.
            string code = CommonUtils.md5Digest("s910" + Game.Instance.pid + storeid);
            form.AddField("c", code);
            Debug.Log("S910 storeid 2");


            CoroutineHelper.StartCoroutine(senddata(form,callBack));
        }

        private static IEnumerator senddata(WWWForm form, Action<bool, string> callBack=null)
        {
            WWW w =new WWW(Game.Instance.serverurl, form);
            yield return w;
            Debug.Log(" 服务器返回：" + w.text);
            // A transport error reports false with a connection message; the other failures below
            // report false with an empty message.
            if (w.error != null)
            {
                Debug.Log("错误:" + w.error);
                vilidateError();
                if (callBack != null)
                {
                    callBack(false,"无法连接服务器");
                }
            }
            else
            {
                string data = w.text;
                // Replies shorter than five characters count as a failed purchase.
                if (data.Length < 5)
                {
                    Debug.Log("购买失败");
                    vilidateError();
                    if (callBack != null)
                    {
                        callBack(false,string.Empty);
                    }
                    yield break;
                }
                Debug.Log("服务器响应数据：" + data);
                // The reply is read as comma-separated fields: a player id, two more values, and
                // an MD5 of the first three joined. A player id that differs from the local one
                // replaces Game.Instance.pid before the check.
                string[] arr = data.Split(",".ToCharArray());
                if (!arr[0].Equals(Game.Instance.pid))
                {
                    Game.Instance.pid = arr[0];
    }
                string code = CommonUtils.md5Digest(arr[0] + arr[1] + arr[2]);
                // Success is reported only when the digest matches the fourth field.
                if (code.Equals(arr[3]))
                {
                    if (callBack != null)
                    {
                        callBack(true, string.Empty);
                    }
}
                else
                {
                    Debug.Log("购买失败");
                    vilidateError();
                    if (callBack != null)
                    {
                        callBack(false, string.Empty);
                    }
                }
            }
        }

        private static void vilidateError()
        {
            IOSNativePopUpManager.showMessage("抱歉","购买失败。系统无法验证订单!");
    }


        /// <summary>
        /// s911
        /// 获取app信息
        /// </summary>
        /// <param name="productid"></param>
        public static void S911( string productid)
        {
            WWWForm form = new WWWForm();
            form.AddField("a", "s911");
            form.AddField("p", Game.Instance.pid);
            form.AddField("r", Game.Instance.appid);
            form.AddField("s", Game.Instance.appChannelID);
            form.AddField("t", productid);

            Debug.Log("---------" + Game.Instance.appid + " ," + Game.Instance.appChannelID +" "+productid);
            string code = CommonUtils.md5Digest("s911" + Game.Instance.pid + productid);
            form.AddField("c", code);
            // The request object is not kept, so its response is never read.
            new WWW(Game.Instance.serverurl, form);
    }

    }
