using System;

namespace EVMETOR.UpgradeTool.Common
{
    /// <summary>
    /// AllowMultiple lets one class carry several table mappings.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TableAttribute : Attribute
    {
        /// <summary>
        /// 结构名
        /// </summary>
        public string SchemeName { get; private set; }

        /// <summary>
        /// 表名
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// 反射属性实现
        /// </summary>
        /// <param name="tableName">表名</param>
        public TableAttribute(string tableName)
        {
            // With this constructor SchemeName stays null.
            this.TableName = tableName;
        }

        /// <summary>
        /// 反射属性实现
        /// </summary>
        /// <param name="schemeName">架构名</param>
        /// <param name="tableName">表名</param>
        public TableAttribute(string schemeName, string tableName)
            : this(tableName)
        {
            // Chains to the one-argument constructor, so TableName is set before SchemeName.
            this.SchemeName = schemeName;
        }
    }
}
