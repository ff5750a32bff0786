using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SimpleJSON
{
    /// <summary>
    /// A parsed JSON value: an object's members, an array's items, or the text of a string,
    /// number, true, false or null.
    /// </summary>
    public class JSONNode
    {
        /// <summary>
        /// One token after white space: a string with its quotes, a number, a literal, a mark, or
        /// "" at the end of the text.
        /// </summary>
        private static readonly Regex m_Token = new Regex(@"\G[ \t\n\r]*(""(?:[^""\\\x00-\x1f]|\\[""\\/bfnrt]|\\u[0-9a-fA-F]{4})*""|-?(?:0|[1-9][0-9]*)(?:\.[0-9]+)?(?:[eE][+-]?[0-9]+)?|true|false|null|[{}\[\]:,]|\z)");
        private Dictionary<string, JSONNode> m_Members;
        private List<JSONNode> m_Items;
        public string Value { get; private set; }
        /// <summary>
        /// The member of an object by name, null when it is missing.
        /// </summary>
        public JSONNode this[string aKey]
        {
            get
            {
                JSONNode node = null;
                if (m_Members != null) m_Members.TryGetValue(aKey, out node);
                return node;
            }
        }
        /// <summary>
        /// Throws a FormatException that says where the text is not JSON.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            int pos = 0;
            JSONNode node = ParseValue(aJSON, ref pos, Next(aJSON, ref pos));
            if (Next(aJSON, ref pos) != "") throw Error(pos, "the end of the text");
            return node;
        }
        private static string Next(string aJSON, ref int pos)
        {
            Match match = m_Token.Match(aJSON, pos);
            if (!match.Success) throw Error(pos, "a JSON token");
            pos += match.Length;
            return match.Groups[1].Value;
        }
        private static JSONNode ParseValue(string aJSON, ref int pos, string token)
        {
            JSONNode node = new JSONNode();
            if (token == "{" || token == "[")
            {
                string end = token == "{" ? "}" : "]";
                if (end == "}") node.m_Members = new Dictionary<string, JSONNode>();
                else node.m_Items = new List<JSONNode>();
                token = Next(aJSON, ref pos);
                while (token != end)
                {
                    if (node.m_Members != null)
                    {
                        if (!token.StartsWith("\"")) throw Error(pos, "a member name");
                        if (Next(aJSON, ref pos) != ":") throw Error(pos, "':'");
                        node.m_Members[ParseValue(aJSON, ref pos, token).Value] = ParseValue(aJSON, ref pos, Next(aJSON, ref pos));
                    }
                    else node.m_Items.Add(ParseValue(aJSON, ref pos, token));
                    token = Next(aJSON, ref pos);
                    if (token == end) break;
                    if (token != ",") throw Error(pos, "',' or '" + end + "'");
                    token = Next(aJSON, ref pos);
                    if (token == end) throw Error(pos, "a value");
                }
            }
            else if (token.StartsWith("\"")) node.Value = Regex.Unescape(token.Substring(1, token.Length - 2));
            else if (token == "" || "}]:,".Contains(token)) throw Error(pos, "a value");
            else node.Value = token;
            return node;
        }
        private static FormatException Error(int pos, string expected)
        {
            return new FormatException("JSON: expected " + expected + " at position " + pos);
        }
    }
}
