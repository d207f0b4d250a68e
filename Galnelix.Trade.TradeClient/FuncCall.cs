/*
 * Sends one signed request to the server and routes its JSON reply to result or error events. Call
 * stamps the input model with system fields, and SplitParam flattens the model's public properties
 * into a sorted dictionary signed with an MD5. After Validate passes, the query string goes out
 * through the shared TCP singleton, with FuncDataReceive as the callback. The timestamp field
 * links send and reply, so a new Call on the same instance causes replies to the earlier request
 * to be ignored.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Text;

using Galnelix.Trade.TradeClient.Configure;
using Galnelix.Framework.WinFormMVC;
using Galnelix.Framework.Communication; 
using System.Reflection;
using Newtonsoft.Json;
using Hashtable = System.Collections.Hashtable;

namespace Galnelix.Trade.TradeClient
{
    public class FuncCall<IN, OUT> where IN: ModelInBase where OUT: ModelOutBase
    {
        private FuncResultHandler<OUT> funcResult;
        public event FuncResultHandler<OUT> FuncResult
        {
            add { funcResult += value; }
            remove { funcResult -= value; }
        }

        private FuncErrorHandler funcError;
        public event FuncErrorHandler FuncError
        {
            add { funcError += value; }
            remove { funcError -= value; }
        }

        private GlobalSingleton globalSingleTon;
        /// <summary>
        /// Set by each Call and compared with every reply's Timestamp, so it only ever identifies
        /// the latest request.
        /// </summary>
        private string timestamp;

        public FuncCall()
        {
            this.globalSingleTon = GlobalSingleton.CreateInstance();
        }

        public string Call(string controller, IN model_in, out Dictionary<string, string> errorMsgDictionary)
        {
            // Unix time followed by a random suffix from MakeRnd; it is returned so the caller can
            // match events to this request.
            this.timestamp = Utilitys.ToUnixTimp(DateTime.Now).ToString() + Utilitys.MakeRnd(3,10,99);

            model_in.Sys_Controller = controller;
            model_in.Sys_Timestamp = timestamp;
            model_in.Sys_CustomerId = globalSingleTon.CustomerId;
            model_in.Sys_UserName = globalSingleTon.UserName == null ? "-" : globalSingleTon.UserName;
            string signStr = globalSingleTon.SignStr;

            // A customer id of 0 signs with the password MD5 instead of SignStr.
            if (globalSingleTon.CustomerId == 0)
            {
                signStr = globalSingleTon.PasswordMD5;
            }
            // Sys_Key holds the raw key here only so that it appears in the dictionary; SplitParam
            // leaves it out of the hash and overwrites it with the signature.
            model_in.Sys_Key = signStr;

            Dictionary<string, string> dic_param = SplitParam(model_in, signStr);

            // If validation fails, nothing is sent and no event fires, and the caller reads the
            // errors from errorMsgDictionary; the timestamp is returned either way.
            if (model_in.Validate(dic_param, out errorMsgDictionary))
            {
                String queryStr = Utilitys.DictionaryToUrl(dic_param);
                try
                {
                    // If sending throws, no reply will arrive, so the failure is reported through
                    // FuncError instead.
                    globalSingleTon.TCPSingleton.FuncSend(queryStr, this.timestamp, new DataReceive(FuncDataReceive));
                }
                catch (Exception ex)
                {
                    //发送失败，不会有应答
                    if (funcError != null)
                    {
                        funcError(new ErrorModel_out { ErrorMsg = ex.Message, Timestamp = this.timestamp });
                    }
                }
            }

            return this.timestamp;
        }

        private void FuncDataReceive(ReceiveData data)
        {
            // With no subscribers, the reply is not parsed at all.
            if (funcResult != null || funcError != null)
            {
                bool isError = false;
                try
                {
                    ErrorModel_out out_model = JsonConvert.DeserializeObject<ErrorModel_out>(data.Data);
                    // A reply is treated as an error only if its timestamp matches, it has an
                    // ErrorCode and FuncError has a subscriber; anything else, including text that
                    // is not valid error JSON, falls through and is parsed as OUT.
                    if ((string.Compare(out_model.Timestamp, timestamp) == 0) && funcError != null && out_model.ErrorCode != null)
                    {
                        funcError(out_model);
                        isError = true;
                    }
                }
                catch
                {

                }

                if (!isError)
                {
                    try
                    {
                        // A parse failure here is reported through FuncError, stamped with the
                        // current timestamp.
                        OUT out_model = JsonConvert.DeserializeObject<OUT>(data.Data);
                        if (string.Compare(out_model.Timestamp, timestamp) == 0)
                        {   
                            if (funcResult != null)
                            {
                                funcResult(out_model);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        //应答无法解析
                        if (funcError != null)
                        {
                            funcError(new ErrorModel_out { ErrorMsg = ex.Message, Timestamp = timestamp });
                        }
                    }
                }
            }
        }

        //获取所有字段
        private Dictionary<string, string> SplitParam(IN model_in, string hashKey)
        {
            // A property whose getter throws, or whose value is null, becomes an empty string, and
            // booleans are lower-cased, so true is signed as "true".
            Dictionary<string, string> dic_ret = new Dictionary<string, string>();

            Type type = model_in.GetType();
            PropertyInfo[] propertyInfo = type.GetProperties();
            foreach (PropertyInfo pi in propertyInfo)
            {
                string value = "";
                try
                {
                    object objValue = pi.GetValue(model_in, null);
                    if (objValue is Boolean)
                    {
                        value = objValue.ToString().ToLower();
                    }
                    else
                    {
                        value = objValue.ToString();
                    }
                }
                catch
                {
                }
                dic_ret.Add(pi.Name, value);
            }

            // The signature input is every sorted value except Sys_Key, each followed by "#", and
            // then the key. For example, values "1" and "true" with key K give "1#true#K", and its
            // MD5 replaces Sys_Key.
            StringBuilder sb_hashstr = new StringBuilder();
            dic_ret = Utilitys.SortDictionary(dic_ret);
            Dictionary<string, string>.KeyCollection keys = dic_ret.Keys;
            foreach (string key in keys)
            {
                if (key != "Sys_Key")
                {
                    sb_hashstr.Append(dic_ret[key]);
                    sb_hashstr.Append("#");
                }
            }
            sb_hashstr.Append(hashKey);
            dic_ret["Sys_Key"] = Utilitys.MD5(sb_hashstr.ToString());

            return dic_ret;
        }


    }
}
