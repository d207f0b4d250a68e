/*
 * Checks a dictionary of string request parameters and binds it onto a model through reflection,
 * and holds five system fields that every request carries. Validate gathers errors from three
 * sources in turn: fixed checks on the system keys through Validation, checks driven by attributes
 * on public properties, and type conversion of matching values. When several sources flag the same
 * key, the earlier source's message is the one kept. Conversion also assigns the converted values
 * to the properties, so validating and filling happen in one pass. Bind wraps Validate and gives
 * back the model or null with one message, while the static TryParse copies only the system
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Galnelix.Framework.WinFormMVC.Foundation;
using System.Xml.Serialization;
namespace Galnelix.Framework.WinFormMVC
{
    /// <summary>
    /// Subclasses add their own public properties, and every public property, the system ones
    /// included, is checked and converted by looking up its exact property name as a dictionary
    /// key.
    /// </summary>
    public class ModelInBase
    {
        /// <summary>
        /// 控制器名称
        /// </summary>
        private string sys_Controller;

        public string Sys_Controller
        {
            get { return sys_Controller; }
            set { sys_Controller = value; }
        }

        /// <summary>
        /// 客户ID
        /// </summary>
        private int sys_CustomerId;

        /// <summary>
        /// Validate does not require this key, but FieldTypeCheck still converts it to int when it
        /// is present, so a value such as "abc" gives a format error.
        /// </summary>
        public int Sys_CustomerId
        {
            get { return sys_CustomerId; }
            set { sys_CustomerId = value; }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        private string sys_UserName;

        public string Sys_UserName
        {
            get { return sys_UserName; }
            set { sys_UserName = value; }
        }
        /// <summary>
        /// 密码
        /// </summary>
        private string sys_Key;

        public string Sys_Key
        {
            get { return sys_Key; }
            set { sys_Key = value; }
        }

        /// <summary>
        /// 时间戳
        /// </summary>
        private string sys_Timestamp;
 
        public string Sys_Timestamp
        {
            get { return sys_Timestamp; }
            set { sys_Timestamp = value; }
        }

        /// <summary>
        /// 验证Model数据格式
        /// </summary>
        public virtual bool Validate(Dictionary<string, string> paramDictionary, out Dictionary<string, string> errorMessageDictionary)
        {
            // Attribute checks run first, but their entries are merged only after the fixed checks
            // below, so a fixed-check message wins when both flag the same key.
            Dictionary<string, string> attrErrors = AttributeValidate(paramDictionary);
            errorMessageDictionary = new Dictionary<string, string>();
            // An empty Sys_Controller gets only the Require message, because Max cannot fire on a
            // length of 0, which is not over 50.
            Validation.Require(paramDictionary, "Sys_Controller", errorMessageDictionary);
            Validation.Max(paramDictionary, "Sys_Controller", 50, errorMessageDictionary);
            Validation.Require(paramDictionary, "Sys_UserName", errorMessageDictionary);
            Validation.Max(paramDictionary, "Sys_UserName", 20, errorMessageDictionary);
            Validation.Require(paramDictionary, "Sys_Key", errorMessageDictionary);
            Validation.Require(paramDictionary, "Sys_Timestamp", errorMessageDictionary);
            foreach (var v in attrErrors)
            {
                if (!errorMessageDictionary.ContainsKey(v.Key))
                {
                    errorMessageDictionary[v.Key] = v.Value;
                }
            }
            // Conversion also sets the properties, so after a failed Validate the properties
            // converted before the failure already hold their new values.
            Dictionary<string, string> dicParsed = FieldTypeCheck(paramDictionary);
            foreach (var item in dicParsed)
            {
                if (!errorMessageDictionary.ContainsKey(item.Key))
                {
                    errorMessageDictionary[item.Key] = item.Value;
                }
            }
            // 如果不存在验证出错的情况 验证结果为 true
            bool result = errorMessageDictionary.Keys.Count == 0;
            // 一切结束 返回结果
            return result;
        }
        /// <summary>
        /// 用字典中的数据填充属性
        /// </summary>
        /// <param name="paramDict">字典</param>
        /// <param name="errMsg">错误信息</param>
        /// <returns>默认返回null:解析失败</returns>
        public virtual ModelInBase Bind(Dictionary<string, string> paramDict,out string errMsg)
        {
            Dictionary<string, string> parseDic;
            // The error dictionary is filled in either case, and it is empty when Validate returns
            // true.
            if (Validate(paramDict,out parseDic))
            {
                errMsg = "";
                return this;
            }
            else
            {
                errMsg = "数据格式错误";
                // Only the first entry the enumeration yields becomes the message, and the loop
                // breaks after it.
                foreach (KeyValuePair<string, string> item in parseDic)
                {
                    string dispName = GetDisplayName(item.Key);
                    // For key "Sys_UserName" with no display name and message "不能为空", the result
                    // is "Sys_UserName不能为空".
                    errMsg = (String.IsNullOrEmpty(dispName) ? item.Key : dispName) + item.Value;
                    break;
                }
                return null;
            }
        }

        /// <summary>
        /// 注解验证
        /// </summary>
        private Dictionary<string, string> AttributeValidate(Dictionary<string, string> nameValueDict)
        {
            Dictionary<string, string> errorDict = new Dictionary<string, string>();
            PropertyInfo[] props = this.GetType().GetProperties();
            // Every break in this loop leaves the whole property loop, so at most one error is
            // returned. It is the first failing property in GetProperties order, and within a
            // property the checks run as Required, Length, MaxLength, MinLength, EqualWith.
            foreach (PropertyInfo p in props)
            {
                object[] reqAttrs = p.GetCustomAttributes(typeof(RequiredAttribute),true);
                if (reqAttrs.Length > 0)
                {
                    RequiredAttribute req = reqAttrs[0] as RequiredAttribute;
                    // Here a value of only spaces fails, while Validation.Require accepts it
                    // because it does not trim.
                    if (!IsFieldValid(nameValueDict, p.Name))
                    {
                        errorDict[p.Name] = req.ErrorMessage;
                        break;
                    }
                }
                object[] lenAttr = p.GetCustomAttributes(typeof(LengthAttribute),true);
                // Length needs an exact match, and a missing or blank value also fails. For
                // example, with Len 6, "12345" fails.
                if (lenAttr.Length > 0)
                {
                    LengthAttribute lengthAttr = lenAttr[0] as LengthAttribute;
                    if (IsFieldValid(nameValueDict, p.Name))
                    {
                        string propvalue = nameValueDict[p.Name];
                        if (propvalue.Length != lengthAttr.Len)
                        {
                            errorDict[p.Name] = lengthAttr.ErrorMessage;
                            break;
                        }
                    }
                    else
                    {
                        errorDict[p.Name] = lengthAttr.ErrorMessage;
                        break;
                    }
                }
                object[] maxLenAttr = p.GetCustomAttributes(typeof(MaxLengthAttribute),true);
                if (maxLenAttr.Length > 0)
                {
                    MaxLengthAttribute maxAttr = maxLenAttr[0] as MaxLengthAttribute;
                    // Unlike Length and MinLength, a missing or blank value passes MaxLength.
                    if (IsFieldValid(nameValueDict, p.Name))
                    {
                        string propvalue = nameValueDict[p.Name];
                        if (propvalue.Length > maxAttr.Len)
                        {
                            errorDict[p.Name] = maxAttr.ErrorMessage;
                            break;
                        }
                    }
                }
                object[] minLenAttr = p.GetCustomAttributes(typeof(MinLengthAttribute),true);
                if (minLenAttr.Length > 0)
                {
                    MinLengthAttribute minAttr = minLenAttr[0] as MinLengthAttribute;
                    // A missing or blank value fails MinLength, so a MinLength of 0 still makes
                    // the field mandatory.
                    if (IsFieldValid(nameValueDict, p.Name))
                    {
                        string propvalue = nameValueDict[p.Name];
                        if (propvalue.Length < minAttr.Len)
                        {
                            errorDict[p.Name] = minAttr.ErrorMessage;
                            break;
                        }
                    }
                    else
                    {
                        errorDict[p.Name] = minAttr.ErrorMessage;
                        break;
                    }
                }
                object[] equalWithAttr = p.GetCustomAttributes(typeof(EqualWithAttribute),true);
                if (equalWithAttr.Length > 0)
                {
                    EqualWithAttribute equalAttr = equalWithAttr[0] as EqualWithAttribute;
                    if (IsFieldValid(nameValueDict, p.Name))
                    {
                        string propvalue = nameValueDict[p.Name];
                        PropertyInfo targetProp = null;
                        foreach (PropertyInfo p2 in this.GetType().GetProperties())
                        {
                            if (p2.Name == equalAttr.TargetPropertyName)
                            {
                                targetProp = p2;
                                break;
                            }
                        }
                        // Configuration problems throw rather than record an error, so the
                        // exception leaves Validate and Bind.
                        if (targetProp == null)
                        {
                            throw new Exception("应用EqualWith时没有在" + this.GetType().Name + "中找到" + equalAttr.TargetPropertyName + "属性");
                        }
                        // The target value must also be present and non-blank, otherwise this
                        // throws as well.
                        if (!IsFieldValid(nameValueDict, equalAttr.TargetPropertyName))
                        {
                            throw new Exception("应用EqualWith时没有找到" + equalAttr.TargetPropertyName + "属性相关数据");
                        }
                        // The untrimmed values are compared ordinally, so "abc" and "abc " do not
                        // match.
                        if (propvalue != nameValueDict[equalAttr.TargetPropertyName])
                        {
                            errorDict[p.Name] = equalAttr.ErrorMessage;
                            break;
                        }
                    }
                    else
                    {
                        errorDict[p.Name] = equalAttr.ErrorMessage;
                        break;
                    }
                }
            }
            return errorDict;
        }

        /// <summary>
        /// 属性数据类型检查
        /// </summary>
        private Dictionary<string,string> FieldTypeCheck(Dictionary<string,string> nameValueDict)
        {
            Dictionary<string, string> errorDict = new Dictionary<string, string>();
            PropertyInfo[] props = this.GetType().GetProperties();
            foreach (PropertyInfo p in props)
            {
                if (nameValueDict.ContainsKey(p.Name))
                {
                    try
                    {
                        Type convertTo = p.PropertyType;
                        // For a Nullable<T> property the value is converted to T. An empty string
                        // then throws in ChangeType and counts as a format error, so no input
                        // leaves such a property null.
                        if (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            convertTo = Nullable.GetUnderlyingType(p.PropertyType);
                        }
                        // "12" becomes 12 for an int property, while "abc" throws FormatException,
                        // which the catch below turns into an error.
                        p.SetValue(this, Convert.ChangeType(nameValueDict[p.Name], convertTo), null);
                    }
                    catch
                    {
                        // Bind puts the display name or key in front, as for the other messages.
                        errorDict[p.Name] = "数据格式错误";
                        // Returning at the first failure leaves later properties unassigned.
                        return errorDict;
                    }
                }
            }
            return errorDict;
        }

        /// <summary>
        /// Returns the Name of the first DisplayNameAttribute on the matching public property, or
        /// "" when the property or the attribute is absent. Bind then falls back to the raw key.
        /// </summary>
        public string GetDisplayName(string propName)
        {
            PropertyInfo[] props = this.GetType().GetProperties();
            foreach (PropertyInfo p in props)
            {
                if (p.Name == propName)
                {
                    object[] displays = p.GetCustomAttributes(typeof(DisplayNameAttribute), true);
                    if (displays.Length > 0)
                    {
                        return (displays[0] as DisplayNameAttribute).Name;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// 属性值检查
        /// </summary>
        /// <param name="nameValueDict">参数字典</param>
        /// <param name="fieldName">参数名</param>
        private bool IsFieldValid(Dictionary<string, string> nameValueDict, string fieldName)
        {
            // The key must be present, its value non-null and not only whitespace, so "  " counts
            // as missing.
            return nameValueDict.ContainsKey(fieldName) &&
                nameValueDict[fieldName] != null &&
                !String.IsNullOrEmpty(nameValueDict[fieldName].Trim());
        }
        /// <summary>
        /// The five system fields are copied onto model only when all their keys are present, and
        /// model must then be non-null. The result is then whether Sys_CustomerId parsed as an int,
        /// and false when a key is missing. The id is set to 0 when it does not parse.
        /// </summary>
        public static bool TryParse(Dictionary<string, string> dict, ref ModelInBase model)
        {
            bool isParsed = false;
            // The ref parameter is never reassigned, so the caller keeps the same instance, and
            // its fields change only when all five keys exist.
            if (dict.ContainsKey("Sys_Controller") && dict.ContainsKey("Sys_CustomerId") && dict.ContainsKey("Sys_UserName") && dict.ContainsKey("Sys_Key"))
            {
                if (dict.ContainsKey("Sys_Timestamp"))
                {
                    model.Sys_Controller = dict["Sys_Controller"];
                    model.Sys_Key = dict["Sys_Key"];
                    model.Sys_Timestamp = dict["Sys_Timestamp"];
                    model.Sys_UserName = dict["Sys_UserName"];
                    int customerId = 0;
                    isParsed = int.TryParse(dict["Sys_CustomerId"], out customerId);
                    model.Sys_CustomerId = customerId;
                }
            }
            return isParsed;
        }
    }
}
