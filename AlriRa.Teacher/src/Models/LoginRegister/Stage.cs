/*
 * Holds one subject node of a tree read from JSON, and raises property-change notifications for
 * binding. Every value except IsSelected has a private setter, so Json.NET fills it through its
 * JsonProperty name. The JsonConstructor receives the child nodes. IsSelected is the only value
 * callers can change. Each setter returns early when the value is unchanged, so repeating an
 * assignment raises no notification.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Newtonsoft.Json;

namespace AlriRa.Teacher.Models.LoginRegister
{
    /// <summary>
    /// 学科
    /// </summary>
    [DebuggerDisplay("ID: {" + nameof(ID) + "}, Name: {" + nameof(Name) + "}, Level: {" + nameof(Level) + "}, Order: {" + nameof(Order) + "}, Description: {" + nameof(Description) + "}, " + ", Children: {" + nameof(Children) + ".Count}")]
    public class Stage : ObservableObject
    {
        private int aya;
        private string ayb;
        private int ayc;
        private int ayd;
        private string aye;
        private string ayf;
        private string ayg;
        private bool ayh;

        /// <summary>
        /// ID
        /// </summary>
        [JsonProperty("id")]
        public int ID
        {
            get => aya;
            private set
            {
                if (aya == value)
                    return;

                aya = value;
                OnPropertyChanged(nameof(this.ID));
            }
        }

        /// <summary>
        /// 名字
        /// </summary>
        [JsonProperty("name")]
        public string Name
        {
            get => ayb;
            private set
            {
                // Strings are compared ignoring case, so setting "Math" over "math" counts as no
                // change: the stored text keeps its old casing and no notification fires.
                if (string.Equals(ayb, value, System.StringComparison.OrdinalIgnoreCase))
                    return;

                ayb = value;
                OnPropertyChanged(nameof(this.Name));
            }
        }


        /// <summary>
        /// 年级
        /// </summary>
        [JsonProperty("level")]
        public int Level
        {
            get => ayc;
            private set
            {
                if (ayc == value)
                    return;

                ayc = value;
                OnPropertyChanged(nameof(this.Level));
            }
        }

        [JsonProperty("orderNo")]
        public int Order
        {
            get => ayd;
            private set
            {
                if (ayd == value)
                    return;

                ayd = value;
                OnPropertyChanged(nameof(this.Order));
            }
        }

        [JsonProperty("description")]
        public string Description
        {
            get => aye;
            private set
            {
                if (string.Equals(aye, value, System.StringComparison.OrdinalIgnoreCase))
                    return;

                aye = value;
                OnPropertyChanged(nameof(this.Description));
            }
        }

        [JsonProperty("tagId")]
        public string TagID
        {
            get => ayf;
            private set
            {
                if (string.Equals(ayf, value, System.StringComparison.OrdinalIgnoreCase))
                    return;

                ayf = value;
                OnPropertyChanged(nameof(this.TagID));
            }
        }

        [JsonProperty("tagName")]
        public string TagName
        {
            get => ayg;
            private set
            {
                if (string.Equals(ayg, value, System.StringComparison.OrdinalIgnoreCase))
                    return;

                ayg = value;
                OnPropertyChanged(nameof(this.TagName));
            }
        }

        /// <summary>
        /// It has neither JsonIgnore nor JsonProperty, so as a public read-write property it takes
        /// part in JSON under its own name. It is the one value here with a public setter.
        /// </summary>
        public bool IsSelected
        {
            get => ayh;
            set
            {
                if (ayh == value)
                    return;

                ayh = value;
                OnPropertyChanged(nameof(this.IsSelected));
            }
        }

        [JsonIgnore]
        public ReadOnlyCollection<Stage> Children { get; }

        /// <summary>
        /// A null children argument becomes an empty collection, so Children is never null and code
        /// walking the tree needs no null check. The property carries JsonIgnore, so this parameter
        /// is its only source.
        /// </summary>
        [JsonConstructor]
        public Stage([JsonProperty("children")] ReadOnlyCollection<Stage> children)
        {
            Children = children ?? ReadOnlyCollection<Stage>.Empty;
        }
    }
}
