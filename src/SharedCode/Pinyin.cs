/*
 * Converts Chinese text between simplified and traditional characters, judges whether a piece of
 * HTML is mostly traditional, and converts pinyin between tone-number form and tone-mark form.
 * Character conversion looks each character up in one of two parallel tables and takes the
 * character at the same position in the other. IsTraditional first narrows the HTML to its main
 * text with FindMainText, strips the tags, then counts table hits. Numeric-to-accented pinyin
 * reads the tone-mark dictionary filled by the static constructor, while accented-to-numeric runs
 * a fixed, ordered chain of regex replacements. Every member is static, and no method changes the
 * tables or the dictionary after the static constructor has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SharedCode
{
    /// <summary>
    /// Holds only static members, so callers use it without creating an instance.
    /// </summary>
    class Pinyin
    {
        #region Convert Pinyin
        /// <summary>
        /// Simplified half of the conversion table. Both tables are read by position, so the nth
        /// character here pairs with the nth character of Traditional. Inserting or removing a
        /// character in one table without the other shifts every later pair. IndexOf finds the
        /// first occurrence, so a character that appears more than once is converted only by its
        /// first pairing.
        /// </summary>
        static string Simplfied = "万与丑专业丛东丝丢两严丧个丬丰临为丽举么义乌乐乔习乡书买乱争于亏云亘亚产亩亲亵亸亿仅从仑仓仪们价众优伙会伛伞伟传伤伥伦伧伪伫体余佣佥侠侣侥侦侧侨侩侪侬俣俦俨俩俪俭债倾偬偻偾偿傥傧储傩儿兑兖党兰关兴兹养兽冁内冈册写军农冢冯冲决况冻净凄凉凌减凑凛几凤凫凭凯击凼凿刍划刘则刚创删别刬刭刽刿剀剂剐剑剥剧劝办务劢动励劲劳势勋勐勚匀匦匮区医华协单卖卢卤卧卫却卺厂厅历厉压厌厍厕厢厣厦厨厩厮县参叆叇双发变叙叠叶号叹叽吁后吓吕吗吣吨听启吴呒呓呕呖呗员呙呛呜咏咔咙咛咝咤咴咸哌响哑哒哓哔哕哗哙哜哝哟唛唝唠唡唢唣唤唿啧啬啭啮啰啴啸喷喽喾嗫呵嗳嘘嘤嘱噜噼嚣嚯团园囱围囵国图圆圣圹场坂坏块坚坛坜坝坞坟坠垄垅垆垒垦垧垩垫垭垯垱垲垴埘埙埚埝埯堑堕塆墙壮声壳壶壸处备复够头夸夹夺奁奂奋奖奥妆妇妈妩妪妫姗姜娄娅娆娇娈娱娲娴婳婴婵婶媪嫒嫔嫱嬷孙学孪宁宝实宠审宪宫宽宾寝对寻导寿将尔尘尧尴尸尽层屃屉届属屡屦屿岁岂岖岗岘岙岚岛岭岳岽岿峃峄峡峣峤峥峦崂崃崄崭嵘嵚嵛嵝嵴巅巩巯币帅师帏帐帘帜带帧帮帱帻帼幂幞干并广庄庆庐庑库应庙庞废庼廪开异弃张弥弪弯弹强归当录彟彦彻径徕御忆忏忧忾怀态怂怃怄怅怆怜总怼怿恋恳恶恸恹恺恻恼恽悦悫悬悭悯惊惧惨惩惫惬惭惮惯愍愠愤愦愿慑慭憷懑懒懔戆戋戏戗战戬户扎扑扦执扩扪扫扬扰抚抛抟抠抡抢护报担拟拢拣拥拦拧拨择挂挚挛挜挝挞挟挠挡挢挣挤挥挦捞损捡换捣据捻掳掴掷掸掺掼揸揽揿搀搁搂搅携摄摅摆摇摈摊撄撑撵撷撸撺擞攒敌敛数斋斓斗斩断无旧时旷旸昙昼昽显晋晒晓晔晕晖暂暧札术朴机杀杂权条来杨杩杰极构枞枢枣枥枧枨枪枫枭柜柠柽栀栅标栈栉栊栋栌栎栏树栖样栾桊桠桡桢档桤桥桦桧桨桩梦梼梾检棂椁椟椠椤椭楼榄榇榈榉槚槛槟槠横樯樱橥橱橹橼檐檩欢欤欧歼殁殇残殒殓殚殡殴毁毂毕毙毡毵氇气氢氩氲汇汉污汤汹沓沟没沣沤沥沦沧沨沩沪沵泞泪泶泷泸泺泻泼泽泾洁洒洼浃浅浆浇浈浉浊测浍济浏浐浑浒浓浔浕涂涌涛涝涞涟涠涡涢涣涤润涧涨涩淀渊渌渍渎渐渑渔渖渗温游湾湿溃溅溆溇滗滚滞滟滠满滢滤滥滦滨滩滪漤潆潇潋潍潜潴澜濑濒灏灭灯灵灾灿炀炉炖炜炝点炼炽烁烂烃烛烟烦烧烨烩烫烬热焕焖焘煅煳熘爱爷牍牦牵牺犊犟状犷犸犹狈狍狝狞独狭狮狯狰狱狲猃猎猕猡猪猫猬献獭玑玙玚玛玮环现玱玺珉珏珐珑珰珲琎琏琐琼瑶瑷璇璎瓒瓮瓯电画畅畲畴疖疗疟疠疡疬疮疯疱疴痈痉痒痖痨痪痫痴瘅瘆瘗瘘瘪瘫瘾瘿癞癣癫癯皑皱皲盏盐监盖盗盘眍眦眬着睁睐睑瞒瞩矫矶矾矿砀码砖砗砚砜砺砻砾础硁硅硕硖硗硙硚确硷碍碛碜碱碹磙礼祎祢祯祷祸禀禄禅离秃秆种积称秽秾稆税稣稳穑穷窃窍窑窜窝窥窦窭竖竞笃笋笔笕笺笼笾筑筚筛筜筝筹签简箓箦箧箨箩箪箫篑篓篮篱簖籁籴类籼粜粝粤粪粮糁糇紧絷纟纠纡红纣纤纥约级纨纩纪纫纬纭纮纯纰纱纲纳纴纵纶纷纸纹纺纻纼纽纾线绀绁绂练组绅细织终绉绊绋绌绍绎经绐绑绒结绔绕绖绗绘给绚绛络绝绞统绠绡绢绣绤绥绦继绨绩绪绫绬续绮绯绰绱绲绳维绵绶绷绸绹绺绻综绽绾绿缀缁缂缃缄缅缆缇缈缉缊缋缌缍缎缏缐缑缒缓缔缕编缗缘缙缚缛缜缝缞缟缠缡缢缣缤缥缦缧缨缩缪缫缬缭缮缯缰缱缲缳缴缵罂网罗罚罢罴羁羟羡翘翙翚耢耧耸耻聂聋职聍联聩聪肃肠肤肷肾肿胀胁胆胜胧胨胪胫胶脉脍脏脐脑脓脔脚脱脶脸腊腌腘腭腻腼腽腾膑臜舆舣舰舱舻艰艳艹艺节芈芗芜芦苁苇苈苋苌苍苎苏苘苹茎茏茑茔茕茧荆荐荙荚荛荜荞荟荠荡荣荤荥荦荧荨荩荪荫荬荭荮药莅莜莱莲莳莴莶获莸莹莺莼萚萝萤营萦萧萨葱蒇蒉蒋蒌蓝蓟蓠蓣蓥蓦蔷蔹蔺蔼蕲蕴薮藁藓虏虑虚虫虬虮虽虾虿蚀蚁蚂蚕蚝蚬蛊蛎蛏蛮蛰蛱蛲蛳蛴蜕蜗蜡蝇蝈蝉蝎蝼蝾螀螨蟏衅衔补衬衮袄袅袆袜袭袯装裆裈裢裣裤裥褛褴襁襕见观觃规觅视觇览觉觊觋觌觍觎觏觐觑觞触觯詟誉誊讠计订讣认讥讦讧讨让讪讫训议讯记讱讲讳讴讵讶讷许讹论讻讼讽设访诀证诂诃评诅识诇诈诉诊诋诌词诎诏诐译诒诓诔试诖诗诘诙诚诛诜话诞诟诠诡询诣诤该详诧诨诩诪诫诬语诮误诰诱诲诳说诵诶请诸诹诺读诼诽课诿谀谁谂调谄谅谆谇谈谊谋谌谍谎谏谐谑谒谓谔谕谖谗谘谙谚谛谜谝谞谟谠谡谢谣谤谥谦谧谨谩谪谫谬谭谮谯谰谱谲谳谴谵谶谷豮贝贞负贠贡财责贤败账货质贩贪贫贬购贮贯贰贱贲贳贴贵贶贷贸费贺贻贼贽贾贿赀赁赂赃资赅赆赇赈赉赊赋赌赍赎赏赐赑赒赓赔赕赖赗赘赙赚赛赜赝赞赟赠赡赢赣赪赵赶趋趱趸跃跄跖跞践跶跷跸跹跻踊踌踪踬踯蹑蹒蹰蹿躏躜躯车轧轨轩轪轫转轭轮软轰轱轲轳轴轵轶轷轸轹轺轻轼载轾轿辀辁辂较辄辅辆辇辈辉辊辋辌辍辎辏辐辑辒输辔辕辖辗辘辙辚辞辩辫边辽达迁过迈运还这进远违连迟迩迳迹适选逊递逦逻遗遥邓邝邬邮邹邺邻郁郄郏郐郑郓郦郧郸酝酦酱酽酾酿释里鉅鉴銮錾钆钇针钉钊钋钌钍钎钏钐钑钒钓钔钕钖钗钘钙钚钛钝钞钟钠钡钢钣钤钥钦钧钨钩钪钫钬钭钮钯钰钱钲钳钴钵钶钷钸钹钺钻钼钽钾钿铀铁铂铃铄铅铆铈铉铊铋铍铎铏铐铑铒铕铗铘铙铚铛铜铝铞铟铠铡铢铣铤铥铦铧铨铪铫铬铭铮铯铰铱铲铳铴铵银铷铸铹铺铻铼铽链铿销锁锂锃锄锅锆锇锈锉锊锋锌锍锎锏锐锑锒锓锔锕锖锗错锚锜锞锟锠锡锢锣锤锥锦锨锩锫锬锭键锯锰锱锲锳锴锵锶锷锸锹锺锻锼锽锾锿镀镁镂镃镆镇镈镉镊镌镍镎镏镐镑镒镕镖镗镙镚镛镜镝镞镟镠镡镢镣镤镥镦镧镨镩镪镫镬镭镮镯镰镱镲镳镴镶长门闩闪闫闬闭问闯闰闱闲闳间闵闶闷闸闹闺闻闼闽闾闿阀阁阂阃阄阅阆阇阈阉阊阋阌阍阎阏阐阑阒阓阔阕阖阗阘阙阚阛队阳阴阵阶际陆陇陈陉陕陧陨险随隐隶隽难雏雠雳雾霁霉霭靓静靥鞑鞒鞯鞴韦韧韨韩韪韫韬韵页顶顷顸项顺须顼顽顾顿颀颁颂颃预颅领颇颈颉颊颋颌颍颎颏颐频颒颓颔颕颖颗题颙颚颛颜额颞颟颠颡颢颣颤颥颦颧风飏飐飑飒飓飔飕飖飗飘飙飚飞飨餍饤饥饦饧饨饩饪饫饬饭饮饯饰饱饲饳饴饵饶饷饸饹饺饻饼饽饾饿馀馁馂馃馄馅馆馇馈馉馊馋馌馍馎馏馐馑馒馓馔馕马驭驮驯驰驱驲驳驴驵驶驷驸驹驺驻驼驽驾驿骀骁骂骃骄骅骆骇骈骉骊骋验骍骎骏骐骑骒骓骔骕骖骗骘骙骚骛骜骝骞骟骠骡骢骣骤骥骦骧髅髋髌鬓魇魉鱼鱽鱾鱿鲀鲁鲂鲄鲅鲆鲇鲈鲉鲊鲋鲌鲍鲎鲏鲐鲑鲒鲓鲔鲕鲖鲗鲘鲙鲚鲛鲜鲝鲞鲟鲠鲡鲢鲣鲤鲥鲦鲧鲨鲩鲪鲫鲬鲭鲮鲯鲰鲱鲲鲳鲴鲵鲶鲷鲸鲹鲺鲻鲼鲽鲾鲿鳀鳁鳂鳃鳄鳅鳆鳇鳈鳉鳊鳋鳌鳍鳎鳏鳐鳑鳒鳓鳔鳕鳖鳗鳘鳙鳛鳜鳝鳞鳟鳠鳡鳢鳣鸟鸠鸡鸢鸣鸤鸥鸦鸧鸨鸩鸪鸫鸬鸭鸮鸯鸰鸱鸲鸳鸴鸵鸶鸷鸸鸹鸺鸻鸼鸽鸾鸿鹀鹁鹂鹃鹄鹅鹆鹇鹈鹉鹊鹋鹌鹍鹎鹏鹐鹑鹒鹓鹔鹕鹖鹗鹘鹚鹛鹜鹝鹞鹟鹠鹡鹢鹣鹤鹥鹦鹧鹨鹩鹪鹫鹬鹭鹯鹰鹱鹲鹳鹴鹾麦麸黄黉黡黩黪黾鼋鼌鼍鼗鼹齄齐齑齿龀龁龂龃龄龅龆龇龈龉龊龋龌龙龚龛龟志制咨只里系范松没尝尝闹面准钟别闲干尽脏拼";
        /// <summary>
        /// Traditional half of the conversion table, aligned position by position with Simplfied.
        /// convertTradToSimp searches here and returns the character at the same index in
        /// Simplfied.
        /// </summary>
        static string Traditional = "萬與醜專業叢東絲丟兩嚴喪個爿豐臨為麗舉麼義烏樂喬習鄉書買亂爭於虧雲亙亞產畝親褻嚲億僅從侖倉儀們價眾優夥會傴傘偉傳傷倀倫傖偽佇體餘傭僉俠侶僥偵側僑儈儕儂俁儔儼倆儷儉債傾傯僂僨償儻儐儲儺兒兌兗黨蘭關興茲養獸囅內岡冊寫軍農塚馮衝決況凍淨淒涼淩減湊凜幾鳳鳧憑凱擊氹鑿芻劃劉則剛創刪別剗剄劊劌剴劑剮劍剝劇勸辦務勱動勵勁勞勢勳猛勩勻匭匱區醫華協單賣盧鹵臥衛卻巹廠廳曆厲壓厭厙廁廂厴廈廚廄廝縣參靉靆雙發變敘疊葉號歎嘰籲後嚇呂嗎唚噸聽啟吳嘸囈嘔嚦唄員咼嗆嗚詠哢嚨嚀噝吒噅鹹呱響啞噠嘵嗶噦嘩噲嚌噥喲嘜嗊嘮啢嗩唕喚呼嘖嗇囀齧囉嘽嘯噴嘍嚳囁嗬噯噓嚶囑嚕劈囂謔團園囪圍圇國圖圓聖壙場阪壞塊堅壇壢壩塢墳墜壟壟壚壘墾坰堊墊埡墶壋塏堖塒塤堝墊垵塹墮壪牆壯聲殼壺壼處備複夠頭誇夾奪奩奐奮獎奧妝婦媽嫵嫗媯姍薑婁婭嬈嬌孌娛媧嫻嫿嬰嬋嬸媼嬡嬪嬙嬤孫學孿寧寶實寵審憲宮寬賓寢對尋導壽將爾塵堯尷屍盡層屭屜屆屬屢屨嶼歲豈嶇崗峴嶴嵐島嶺嶽崠巋嶨嶧峽嶢嶠崢巒嶗崍嶮嶄嶸嶔崳嶁脊巔鞏巰幣帥師幃帳簾幟帶幀幫幬幘幗冪襆幹並廣莊慶廬廡庫應廟龐廢廎廩開異棄張彌弳彎彈強歸當錄彠彥徹徑徠禦憶懺憂愾懷態慫憮慪悵愴憐總懟懌戀懇惡慟懨愷惻惱惲悅愨懸慳憫驚懼慘懲憊愜慚憚慣湣慍憤憒願懾憖怵懣懶懍戇戔戲戧戰戩戶紮撲扡執擴捫掃揚擾撫拋摶摳掄搶護報擔擬攏揀擁攔擰撥擇掛摯攣掗撾撻挾撓擋撟掙擠揮撏撈損撿換搗據撚擄摑擲撣摻摜摣攬撳攙擱摟攪攜攝攄擺搖擯攤攖撐攆擷擼攛擻攢敵斂數齋斕鬥斬斷無舊時曠暘曇晝曨顯晉曬曉曄暈暉暫曖劄術樸機殺雜權條來楊榪傑極構樅樞棗櫪梘棖槍楓梟櫃檸檉梔柵標棧櫛櫳棟櫨櫟欄樹棲樣欒棬椏橈楨檔榿橋樺檜槳樁夢檮棶檢欞槨櫝槧欏橢樓欖櫬櫚櫸檟檻檳櫧橫檣櫻櫫櫥櫓櫞簷檁歡歟歐殲歿殤殘殞殮殫殯毆毀轂畢斃氈毿氌氣氫氬氳彙漢汙湯洶遝溝沒灃漚瀝淪滄渢溈滬濔濘淚澩瀧瀘濼瀉潑澤涇潔灑窪浹淺漿澆湞溮濁測澮濟瀏滻渾滸濃潯濜塗湧濤澇淶漣潿渦溳渙滌潤澗漲澀澱淵淥漬瀆漸澠漁瀋滲溫遊灣濕潰濺漵漊潷滾滯灩灄滿瀅濾濫灤濱灘澦濫瀠瀟瀲濰潛瀦瀾瀨瀕灝滅燈靈災燦煬爐燉煒熗點煉熾爍爛烴燭煙煩燒燁燴燙燼熱煥燜燾煆糊溜愛爺牘犛牽犧犢強狀獷獁猶狽麅獮獰獨狹獅獪猙獄猻獫獵獼玀豬貓蝟獻獺璣璵瑒瑪瑋環現瑲璽瑉玨琺瓏璫琿璡璉瑣瓊瑤璦璿瓔瓚甕甌電畫暢佘疇癤療瘧癘瘍鬁瘡瘋皰屙癰痙癢瘂癆瘓癇癡癉瘮瘞瘺癟癱癮癭癩癬癲臒皚皺皸盞鹽監蓋盜盤瞘眥矓著睜睞瞼瞞矚矯磯礬礦碭碼磚硨硯碸礪礱礫礎硜矽碩硤磽磑礄確鹼礙磧磣堿镟滾禮禕禰禎禱禍稟祿禪離禿稈種積稱穢穠穭稅穌穩穡窮竊竅窯竄窩窺竇窶豎競篤筍筆筧箋籠籩築篳篩簹箏籌簽簡籙簀篋籜籮簞簫簣簍籃籬籪籟糴類秈糶糲粵糞糧糝餱緊縶糸糾紆紅紂纖紇約級紈纊紀紉緯紜紘純紕紗綱納紝縱綸紛紙紋紡紵紖紐紓線紺絏紱練組紳細織終縐絆紼絀紹繹經紿綁絨結絝繞絰絎繪給絢絳絡絕絞統綆綃絹繡綌綏絛繼綈績緒綾緓續綺緋綽緔緄繩維綿綬繃綢綯綹綣綜綻綰綠綴緇緙緗緘緬纜緹緲緝縕繢緦綞緞緶線緱縋緩締縷編緡緣縉縛縟縝縫縗縞纏縭縊縑繽縹縵縲纓縮繆繅纈繚繕繒韁繾繰繯繳纘罌網羅罰罷羆羈羥羨翹翽翬耮耬聳恥聶聾職聹聯聵聰肅腸膚膁腎腫脹脅膽勝朧腖臚脛膠脈膾髒臍腦膿臠腳脫腡臉臘醃膕齶膩靦膃騰臏臢輿艤艦艙艫艱豔艸藝節羋薌蕪蘆蓯葦藶莧萇蒼苧蘇檾蘋莖蘢蔦塋煢繭荊薦薘莢蕘蓽蕎薈薺蕩榮葷滎犖熒蕁藎蓀蔭蕒葒葤藥蒞蓧萊蓮蒔萵薟獲蕕瑩鶯蓴蘀蘿螢營縈蕭薩蔥蕆蕢蔣蔞藍薊蘺蕷鎣驀薔蘞藺藹蘄蘊藪槁蘚虜慮虛蟲虯蟣雖蝦蠆蝕蟻螞蠶蠔蜆蠱蠣蟶蠻蟄蛺蟯螄蠐蛻蝸蠟蠅蟈蟬蠍螻蠑螿蟎蠨釁銜補襯袞襖嫋褘襪襲襏裝襠褌褳襝褲襇褸襤繈襴見觀覎規覓視覘覽覺覬覡覿覥覦覯覲覷觴觸觶讋譽謄訁計訂訃認譏訐訌討讓訕訖訓議訊記訒講諱謳詎訝訥許訛論訩訟諷設訪訣證詁訶評詛識詗詐訴診詆謅詞詘詔詖譯詒誆誄試詿詩詰詼誠誅詵話誕詬詮詭詢詣諍該詳詫諢詡譸誡誣語誚誤誥誘誨誑說誦誒請諸諏諾讀諑誹課諉諛誰諗調諂諒諄誶談誼謀諶諜謊諫諧謔謁謂諤諭諼讒諮諳諺諦謎諞諝謨讜謖謝謠謗諡謙謐謹謾謫譾謬譚譖譙讕譜譎讞譴譫讖穀豶貝貞負貟貢財責賢敗賬貨質販貪貧貶購貯貫貳賤賁貰貼貴貺貸貿費賀貽賊贄賈賄貲賃賂贓資賅贐賕賑賚賒賦賭齎贖賞賜贔賙賡賠賧賴賵贅賻賺賽賾贗讚贇贈贍贏贛赬趙趕趨趲躉躍蹌蹠躒踐躂蹺蹕躚躋踴躊蹤躓躑躡蹣躕躥躪躦軀車軋軌軒軑軔轉軛輪軟轟軲軻轤軸軹軼軤軫轢軺輕軾載輊轎輈輇輅較輒輔輛輦輩輝輥輞輬輟輜輳輻輯轀輸轡轅轄輾轆轍轔辭辯辮邊遼達遷過邁運還這進遠違連遲邇逕跡適選遜遞邐邏遺遙鄧鄺鄔郵鄒鄴鄰鬱郤郟鄶鄭鄆酈鄖鄲醞醱醬釅釃釀釋裏钜鑒鑾鏨釓釔針釘釗釙釕釷釺釧釤鈒釩釣鍆釹鍚釵鈃鈣鈈鈦鈍鈔鍾鈉鋇鋼鈑鈐鑰欽鈞鎢鉤鈧鈁鈥鈄鈕鈀鈺錢鉦鉗鈷缽鈳鉕鈽鈸鉞鑽鉬鉭鉀鈿鈾鐵鉑鈴鑠鉛鉚鈰鉉鉈鉍鈹鐸鉶銬銠鉺銪鋏鋣鐃銍鐺銅鋁銱銦鎧鍘銖銑鋌銩銛鏵銓鉿銚鉻銘錚銫鉸銥鏟銃鐋銨銀銣鑄鐒鋪鋙錸鋱鏈鏗銷鎖鋰鋥鋤鍋鋯鋨鏽銼鋝鋒鋅鋶鐦鐧銳銻鋃鋟鋦錒錆鍺錯錨錡錁錕錩錫錮鑼錘錐錦鍁錈錇錟錠鍵鋸錳錙鍥鍈鍇鏘鍶鍔鍤鍬鍾鍛鎪鍠鍰鎄鍍鎂鏤鎡鏌鎮鎛鎘鑷鐫鎳鎿鎦鎬鎊鎰鎔鏢鏜鏍鏰鏞鏡鏑鏃鏇鏐鐔钁鐐鏷鑥鐓鑭鐠鑹鏹鐙鑊鐳鐶鐲鐮鐿鑔鑣鑞鑲長門閂閃閆閈閉問闖閏闈閑閎間閔閌悶閘鬧閨聞闥閩閭闓閥閣閡閫鬮閱閬闍閾閹閶鬩閿閽閻閼闡闌闃闠闊闋闔闐闒闕闞闤隊陽陰陣階際陸隴陳陘陝隉隕險隨隱隸雋難雛讎靂霧霽黴靄靚靜靨韃鞽韉韝韋韌韍韓韙韞韜韻頁頂頃頇項順須頊頑顧頓頎頒頌頏預顱領頗頸頡頰頲頜潁熲頦頤頻頮頹頷頴穎顆題顒顎顓顏額顳顢顛顙顥纇顫顬顰顴風颺颭颮颯颶颸颼颻飀飄飆飆飛饗饜飣饑飥餳飩餼飪飫飭飯飲餞飾飽飼飿飴餌饒餉餄餎餃餏餅餑餖餓餘餒餕餜餛餡館餷饋餶餿饞饁饃餺餾饈饉饅饊饌饢馬馭馱馴馳驅馹駁驢駔駛駟駙駒騶駐駝駑駕驛駘驍罵駰驕驊駱駭駢驫驪騁驗騂駸駿騏騎騍騅騌驌驂騙騭騤騷騖驁騮騫騸驃騾驄驏驟驥驦驤髏髖髕鬢魘魎魚魛魢魷魨魯魴魺鮁鮃鯰鱸鮋鮓鮒鮊鮑鱟鮍鮐鮭鮚鮳鮪鮞鮦鰂鮜鱠鱭鮫鮮鮺鯗鱘鯁鱺鰱鰹鯉鰣鰷鯀鯊鯇鮶鯽鯒鯖鯪鯕鯫鯡鯤鯧鯝鯢鯰鯛鯨鯵鯴鯔鱝鰈鰏鱨鯷鰮鰃鰓鱷鰍鰒鰉鰁鱂鯿鰠鼇鰭鰨鰥鰩鰟鰜鰳鰾鱈鱉鰻鰵鱅鰼鱖鱔鱗鱒鱯鱤鱧鱣鳥鳩雞鳶鳴鳲鷗鴉鶬鴇鴆鴣鶇鸕鴨鴞鴦鴒鴟鴝鴛鴬鴕鷥鷙鴯鴰鵂鴴鵃鴿鸞鴻鵐鵓鸝鵑鵠鵝鵒鷳鵜鵡鵲鶓鵪鶤鵯鵬鵮鶉鶊鵷鷫鶘鶡鶚鶻鶿鶥鶩鷊鷂鶲鶹鶺鷁鶼鶴鷖鸚鷓鷚鷯鷦鷲鷸鷺鸇鷹鸌鸏鸛鸘鹺麥麩黃黌黶黷黲黽黿鼂鼉鞀鼴齇齊齏齒齔齕齗齟齡齙齠齜齦齬齪齲齷龍龔龕龜誌製谘隻裡係範鬆冇嚐嘗鬨麵準鐘彆閒乾儘臟拚";
        /// <summary>
        /// Maps a tone number 0 to 4 to a row of vowels. Row 0 is the plain vowels, and rows 1 to 4
        /// hold the same vowels with that tone's mark, column by column.
        /// </summary>
        static Dictionary<int, string> PinyinToneMark = new Dictionary<int, string>();

        /// <summary>
        /// Fills PinyinToneMark once, before any static member is used. The column order a, o, e,
        /// i, u, v, ü must be the same in every row, because callers find a vowel's column in row 0
        /// and read that column in the tone row. Both the v and ü columns hold the ü marks.
        /// </summary>
        static Pinyin()
        {
            PinyinToneMark.Add(0, "aoeiuvü");
            PinyinToneMark.Add(1, "āōēīūǖǖ");
            PinyinToneMark.Add(2, "áóéíúǘǘ");
            PinyinToneMark.Add(3, "ǎǒěǐǔǚǚ");
            PinyinToneMark.Add(4, "àòèìùǜǜ");
        }
        #endregion
        #region Convert Pinyin
        // Converts numerical Pinyin to accented one
        public static string ConvertNumericalPinYinToAccented(string input)
        {
            // Records whether the input started with a capital, so only the first letter of the
            // result is capitalised again at the end.
            bool isCap = false;
            // Empty input is returned at once. A null input would instead throw from Char.IsUpper.
            if (input == "")
            {
                return input;
            }

            // remove uppercase, add it later if needed
            if (Char.IsUpper(input, 0))
            {
                isCap = true;
                // The whole input is lowercased, not just its first letter, so the vowel pattern
                // and the tone-mark rows, which are lowercase only, can match.
                input = input.ToLower();
            }

            // Splits the input into space-separated words. Each word is scanned character by
            // character, and the syllables are joined with no separator in the result, so "ni3
            // hao3" becomes "nǐhǎo".
            string[] sentence = input.Split(' ');
            string convertedSentence = "";
            string temp = "";

            foreach (var pinyin in sentence)
            {
                // replace uu to u: for input method
                var pinyins = pinyin.Replace("uu", "u:").Replace("v", "u:");

                for (int i = 0; i < pinyins.Length; i++)
                {
                    // ASCII letters and '?' build up the current syllable in temp. If the input
                    // did not start with a capital, uppercase vowels stay uppercase, and the
                    // lowercase vowel pattern below does not see them.
                    if ((pinyins[i] >= 'a' && pinyins[i] <= 'z') || (pinyins[i] >= 'A' && pinyins[i] <= 'Z') || pinyins[i] == '?')
                    {
                        temp += pinyins[i].ToString();
                    }
                    else if (pinyins[i] == ':')
                    {
                        // if ':' is found, the preceding u takes an umlaut
                        if (temp.EndsWith("u"))
                            temp = temp.Substring(0, temp.Length - 1) + "ü";
                    }
                    else
                    {
                        // Any other character ends the syllable. A digit from 0 to 5 first applies
                        // its tone, then temp is flushed. The digit or punctuation itself is never
                        // written, so "ni3," gives "nǐ".
                        if (pinyins[i] >= '0' && pinyins[i] <= '5')
                        {
                            // Fetch a pinyin number, only 1-4 are tone number, 5 = 0, neutral tone
                            int tone = (int)Char.GetNumericValue(pinyins[i]) % 5;

                            // if tone is 5, neutral tone, we don't have to do anything. Else start calculating
                            if (tone != 0)
                            {
                                // Fetch the vowels in the pinyin. Theoretically, there can be at most 3 vowels in each
                                // pinyin syllable.
                                Match vowels = Regex.Match(temp, "[aoeiuvü]+");

                                // if match is not successful, this is a syllable without vowel
                                // just write the number down.
                                if (!vowels.Success)
                                {
                                    // A syllable with no vowel keeps its digit as written. For
                                    // example, "m2" stays "m2".
                                    temp += pinyins[i].ToString();
                                }
                                else
                                {
                                    // A single vowel takes the tone mark itself.
                                    if (vowels.Groups[0].Length == 1)
                                    {
                                        // Swaps the single vowel for its marked form by finding
                                        // its column in row 0. For example, "ni3" matches "i" at
                                        // index 1, column 3, and row 3 column 3 is "ǐ", which
                                        // gives "nǐ".
                                        temp = temp.Substring(0,
                                                   vowels.Groups[0].Index) + PinyinToneMark[tone][PinyinToneMark[0].IndexOf(vowels.Groups[0].Value[0])].ToString() + temp.Substring(vowels.Groups[0].Index + vowels.Groups[0].Length);
                                    }
                                    else
                                    {
                                        // with several vowels, a, o or e take the tone mark first
                                        if (temp.Contains("a"))
                                            temp = temp.Replace("a", PinyinToneMark[tone][0].ToString());
                                        else if (temp.Contains("o"))
                                            temp = temp.Replace("o", PinyinToneMark[tone][1].ToString());
                                        else if (temp.Contains("e"))
                                            temp = temp.Replace("e", PinyinToneMark[tone][2].ToString());
                                        // ui: the tone goes on i
                                        else if (temp.Contains("ui"))
                                            temp = temp.Replace("i", PinyinToneMark[tone][3].ToString());
                                        // iu: the tone goes on u
                                        else if (temp.Contains("iu"))
                                            temp = temp.Replace("u", PinyinToneMark[tone][4].ToString());
                                        // no vowel to mark
                                        else
                                            temp += "!";
                                    }
                                }
                            }
                        }
                        // Writes out the finished syllable and resets temp, so the next syllable
                        // in the same word starts empty.
                        convertedSentence += temp;
                        temp = "";
                    }
                }
                // Flushes a syllable that ended with the word and carried no digit, such as "ma",
                // which is written without a mark.
                convertedSentence += temp;
                temp = "";
            }

            // remove trailing white spaces
            convertedSentence = convertedSentence.TrimEnd();

            // Uppercases only the first character of the result, restoring a capital that was
            // lowered at the start.
            if (isCap)
                convertedSentence = convertedSentence.Substring(0, 1).ToUpper() + convertedSentence.Substring(1);

            // return the output
            return convertedSentence;
        }

        /// <summary>
        /// Turns tone marks back into trailing digits by running ordered replacements over the
        /// lowercased text. Nasal finals are replaced first, so "āng" becomes "ang1" before the
        /// single-vowel rules could turn it into "a1ng". Unmarked syllables get no digit.
        /// </summary>
        public static string ConvertAccentedPinYinToNumerical(string input)
        {
            // Lowercasing means capitals are not preserved. A null input would throw here.
            string output = input.ToLower();
            output = new Regex("āng").Replace(output, "ang1");
            output = new Regex("áng").Replace(output, "ang2");
            output = new Regex("ǎng").Replace(output, "ang3");
            output = new Regex("àng").Replace(output, "ang4");

            output = new Regex("ēng").Replace(output, "eng1");
            output = new Regex("éng").Replace(output, "eng2");
            output = new Regex("ěng").Replace(output, "eng3");
            output = new Regex("èng").Replace(output, "eng4");

            output = new Regex("īng").Replace(output, "ing1");
            output = new Regex("íng").Replace(output, "ing2");
            output = new Regex("ǐng").Replace(output, "ing3");
            output = new Regex("ìng").Replace(output, "ing4");

            output = new Regex("ōng").Replace(output, "ong1");
            output = new Regex("óng").Replace(output, "ong2");
            output = new Regex("ǒng").Replace(output, "ong3");
            output = new Regex("òng").Replace(output, "ong4");

            output = new Regex("ān").Replace(output, "an1");
            output = new Regex("án").Replace(output, "an2");
            output = new Regex("ǎn").Replace(output, "an3");
            output = new Regex("àn").Replace(output, "an4");

            output = new Regex("ēn").Replace(output, "en1");
            output = new Regex("én").Replace(output, "en2");
            output = new Regex("ěn").Replace(output, "en3");
            output = new Regex("èn").Replace(output, "en4");

            output = new Regex("īn").Replace(output, "in1");
            output = new Regex("ín").Replace(output, "in2");
            output = new Regex("ǐn").Replace(output, "in3");
            output = new Regex("ìn").Replace(output, "in4");

            output = new Regex("ūn").Replace(output, "un1");
            output = new Regex("ún").Replace(output, "un2");
            output = new Regex("ǔn").Replace(output, "un3");
            output = new Regex("ùn").Replace(output, "un4");

            output = new Regex("ér").Replace(output, "er2");
            output = new Regex("ěr").Replace(output, "er3");
            output = new Regex("èr").Replace(output, "er4");

            // For the two-vowel finals ao, ou, ai and ei, the mark is moved onto the second vowel,
            // so the single-vowel rules below put the digit after the whole final. For example,
            // "hǎo" becomes "haǒ", then "hao3".
            output = new Regex("āo").Replace(output, "aō");
            output = new Regex("áo").Replace(output, "aó");
            output = new Regex("ǎo").Replace(output, "aǒ");
            output = new Regex("ào").Replace(output, "aò");

            output = new Regex("ōu").Replace(output, "oū");
            output = new Regex("óu").Replace(output, "oú");
            output = new Regex("ǒu").Replace(output, "oǔ");
            output = new Regex("òu").Replace(output, "où");

            output = new Regex("āi").Replace(output, "aī");
            output = new Regex("ái").Replace(output, "aí");
            output = new Regex("ǎi").Replace(output, "aǐ");
            output = new Regex("ài").Replace(output, "aì");

            output = new Regex("ēi").Replace(output, "eī");
            output = new Regex("éi").Replace(output, "eí");
            output = new Regex("ěi").Replace(output, "eǐ");
            output = new Regex("èi").Replace(output, "eì");

            // Single marked vowels become the vowel followed by its digit. This runs after all the
            // multi-letter finals, so only syllables that end on the vowel are left.
            output = new Regex("ā").Replace(output, "a1");
            output = new Regex("á").Replace(output, "a2");
            output = new Regex("ǎ").Replace(output, "a3");
            output = new Regex("à").Replace(output, "a4");

            output = new Regex("ē").Replace(output, "e1");
            output = new Regex("é").Replace(output, "e2");
            output = new Regex("ě").Replace(output, "e3");
            output = new Regex("è").Replace(output, "e4");

            output = new Regex("ī").Replace(output, "i1");
            output = new Regex("í").Replace(output, "i2");
            output = new Regex("ǐ").Replace(output, "i3");
            output = new Regex("ì").Replace(output, "i4");

            output = new Regex("ō").Replace(output, "o1");
            output = new Regex("ó").Replace(output, "o2");
            output = new Regex("ǒ").Replace(output, "o3");
            output = new Regex("ò").Replace(output, "o4");

            output = new Regex("ū").Replace(output, "u1");
            output = new Regex("ú").Replace(output, "u2");
            output = new Regex("ǔ").Replace(output, "u3");
            output = new Regex("ù").Replace(output, "u4");

            // Marked ü becomes ü followed by its digit. The ü itself is kept and not rewritten as
            // v.
            output = new Regex("ǖ").Replace(output, "ü1");
            output = new Regex("ǘ").Replace(output, "ü2");
            output = new Regex("ǚ").Replace(output, "ü3");
            output = new Regex("ǜ").Replace(output, "ü4");

            // Undoes cases where the greedy "ng" rule took a g that starts the next syllable. For
            // example, "dàngāo" becomes "dang4āo", then "dang4ao1", and this rule gives
            // "dan4gao1".
            output = new Regex("ng1a").Replace(output, "n1ga");
            output = new Regex("ng2a").Replace(output, "n2ga");
            output = new Regex("ng3a").Replace(output, "n3ga");
            output = new Regex("ng4a").Replace(output, "n4ga");

            output = new Regex("ng1e").Replace(output, "n1ge");
            output = new Regex("ng2e").Replace(output, "n2ge");
            output = new Regex("ng3e").Replace(output, "n3ge");
            output = new Regex("ng4e").Replace(output, "n4ge");

            output = new Regex("ng1o").Replace(output, "n1go");
            output = new Regex("ng2o").Replace(output, "n2go");
            output = new Regex("ng3o").Replace(output, "n3go");
            output = new Regex("ng4o").Replace(output, "n4go");

            output = new Regex("ng1u").Replace(output, "n1gu");
            output = new Regex("ng2u").Replace(output, "n2gu");
            output = new Regex("ng3u").Replace(output, "n3gu");
            output = new Regex("ng4u").Replace(output, "n4gu");

            // Moves an n that the "n" finals took from the next syllable when that syllable is
            // ang, eng, ing or ong. For example, "kūnáng" becomes "kunang2", then "kun1ang2", and
            // this rule gives "ku1nang2".
            output = new Regex("n1ang").Replace(output, "1nang");
            output = new Regex("n2ang").Replace(output, "2nang");
            output = new Regex("n3ang").Replace(output, "3nang");
            output = new Regex("n4ang").Replace(output, "4nang");

            output = new Regex("n1eng").Replace(output, "1neng");
            output = new Regex("n2eng").Replace(output, "2neng");
            output = new Regex("n3eng").Replace(output, "3neng");
            output = new Regex("n4eng").Replace(output, "4neng");

            output = new Regex("n1ing").Replace(output, "1ning");
            output = new Regex("n2ing").Replace(output, "2ning");
            output = new Regex("n3ing").Replace(output, "3ning");
            output = new Regex("n4ing").Replace(output, "4ning");

            output = new Regex("n1ong").Replace(output, "1nong");
            output = new Regex("n2ong").Replace(output, "2nong");
            output = new Regex("n3ong").Replace(output, "3nong");
            output = new Regex("n4ong").Replace(output, "4nong");

            // Fixed word-level corrections for splits the general rules get wrong when an n or r
            // could end one syllable or start the next. For example, "hénán" becomes "hen2an2"
            // after the an and en rules, and this rule gives "he2nan2".
            output = new Regex("hen2an2").Replace(output, "he2nan2");
            output = new Regex("hun2an2").Replace(output, "hu2nan2");
            output = new Regex("zhun2an2").Replace(output, "zhu2nan2");
            output = new Regex("hun3an2").Replace(output, "hu3nan2");
            output = new Regex("lin3an2").Replace(output, "li3nan2");
            output = new Regex("zhin3an2").Replace(output, "zhi3nan2");
            output = new Regex("bun4an2").Replace(output, "bu4nan2");
            output = new Regex("chin4an2").Replace(output, "chi4nan2");
            output = new Regex("shin4an2").Replace(output, "shi4nan2");

            output = new Regex("man3an3").Replace(output, "ma3nan3");

            output = new Regex("ban1en4").Replace(output, "ba1nen4");

            output = new Regex("jin2an4").Replace(output, "ji2nan4");
            output = new Regex("yin2an4").Replace(output, "yi2nan4");
            output = new Regex("hen2an4").Replace(output, "he2nan4");
            output = new Regex("lin2an4").Replace(output, "li2nan4");
            output = new Regex("zen2an4").Replace(output, "ze2nan4");
            output = new Regex("kun3an4").Replace(output, "ku3nan4");
            output = new Regex("sin3an4").Replace(output, "si3nan4");
            output = new Regex("yun4an4").Replace(output, "yu4nan4");

            output = new Regex("qun4ian2").Replace(output, "qu4nian2");

            output = new Regex("ner4en3").Replace(output, "ne4ren3");

            // Written as a bare pattern, so it matches inside any longer text that contains
            // "er4an2". The specific "ker4an2" rule that comes later can therefore no longer match
            // that text.
            output = new Regex("er4an2").Replace(output, "e4ran2");

            output = new Regex("ger4en2").Replace(output, "ge4ren2");
            output = new Regex("her2en2").Replace(output, "he2ren2");
            output = new Regex("zher2en2").Replace(output, "zhe2ren2");
            output = new Regex("zer2en2").Replace(output, "ze2ren2");
            output = new Regex("zer2en4").Replace(output, "ze2ren4");
            output = new Regex("der2en2").Replace(output, "de2ren2");
            output = new Regex("ker4en2").Replace(output, "ke4ren2");
            output = new Regex("ser4en2").Replace(output, "se4ren2");

            output = new Regex("ker4an2").Replace(output, "ke4ran2");
            // The result keeps any non-pinyin characters and spacing from the input, only
            // lowercased.
            return output;
        }
        #endregion
        #region Simp to Trad
        /// <summary>
        /// Builds the traditional form one character at a time. Characters not in Simplfied, such
        /// as ASCII text, digits or characters that are already traditional, are copied unchanged.
        /// </summary>
        public static string convertSimpToTrad(string simp)
        {
            string output = "";
            string input = simp;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // IndexOf returns the first position, so for a character listed twice, only its
                // first pairing is ever used.
                int position = Simplfied.IndexOf(c);
                if (position == -1)
                {
                    output += c;
                }
                else
                {
                    // Reads the traditional character at the same index. This depends on both
                    // tables having the same length and order.
                    output += Traditional.Substring(position, 1);

                }
            }
            return output;
        }
        /// <summary>
        /// Returns true when more characters of the main text appear in the traditional table than
        /// in the simplified one, since some characters of the traditional table, such as 呼 or
        /// 猛, are common in simplified text too. Text containing none of them, including empty
        /// text, returns false.
        /// </summary>
        public static bool IsTraditional(string text)
        {
            // Narrows the text to the main entry before counting, so surrounding definition text
            // does not outweigh the headword.
            text = FindMainText(text);

            // The lazy pattern removes each tag separately instead of everything between the first
            // '<' and the last '>'.
            var stripTags = new Regex(@"<.*?>");
            text = stripTags.Replace(text, "");

            string input = text;
            int trad = 0;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // Each character from the traditional table counts for, each from the simplified
                // table against
                if (Traditional.IndexOf(c) >= 0)
                    trad++;
                // A character found in both tables adds one and takes one away, so it leaves the
                // count unchanged. For example, "國" appears only in Traditional, which gives +1
                // and returns true.
                if (Simplfied.IndexOf(c) >= 0)
                    trad--;
            }
            return trad > 0;
        }

        private static string FindMainText(string html)
        {
            // RESPACK-148
            // Difficulty: In most, but not all entries, the pinyin and translation of the character are
            // stored along with the already personalized character. Word-level entries are represented
            // by <p></p> tags. If there are no <p></p> tags, the "first" character may just be surrounded
            // by <h1></h1> tags. As a last result, just take the whole definition.
            var first = new Regex(@"<p>.*</p>").Match(html);
            // Match.Length is 0 when there is no match, so a length above zero is used as the
            // success test. Because ".*" is greedy and does not cross newlines, the match runs
            // from the first <p> to the last </p> on the same line.
            string result;
            if (first.Length > 0)
            {
                result = first.Value;
            }
            else
            {
                // Tried only when no <p> match was found, using the same greedy, single-line
                // matching.
                first = new Regex(@"<h1>.*</h1>").Match(html);
                if (first.Length > 0)
                {
                    result = first.Value;
                }
                else
                {
                    // The whole input is the last fallback, so the result is never null for a
                    // non-null input.
                    result = html;
                }
            }

            return result;
        }

        /// <summary>
        /// Mirrors convertSimpToTrad in the other direction. Characters not in Traditional are
        /// copied unchanged.
        /// </summary>
        public static string convertTradToSimp(string trad)
        {
            string output = "";
            string input = trad;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                // Only the first occurrence in Traditional is used, so a repeated traditional
                // character always maps to the simplified character at its first position.
                int position = Traditional.IndexOf(c);
                if (position == -1)
                {
                    output += c;
                }
                else
                {
                    output += Simplfied.Substring(position, 1);

                }
            }
            return output;
        }
        #endregion
    }
}
